/*
 * Writes settings and progress to one binary file and reads them back at load. Save writes every
 * value into a memory buffer and copies that to the file, which is recreated on each save; Load
 * reads the values in the same order. save_dirty lets other code request a save that Check_Dirty
 * performs. The flag is cleared only after a save succeeds, so a failed save is tried again on the
 * next check.
 */
using System;
using System.IO;
using Sce.PlayStation.Core;


namespace Surge
{
public class SaveManager
{
	public const string SAVE_LOCATION = "/Documents/";
	public const string SETTINGS_SAVE = "game.dat";
	
	public static bool save_dirty;
	
	public SaveManager()
	{
	}
	
	public static void Check_Dirty()
	{
		if (save_dirty) Save();
	}
	
	public static void Save()
	{		
		try
		{
			Console.Write("saving status ");
			
			FileStream fileStream = new FileStream(SAVE_LOCATION+SETTINGS_SAVE,
				FileMode.Create);
			
		    // The order and types written must match the reads in Load, because the format has no
		    // field markers to realign on.
		    MemoryStream memStream = new MemoryStream();
		    BinaryWriter binWriter = new BinaryWriter(memStream);
			
			// sound volumes
			binWriter.Write(SoundManager.Music_Volume);
			binWriter.Write(SoundManager.Sound_Volume);
			
			binWriter.Write(ScoreManager.Get_Best_Local_Score());
			
			binWriter.Write(LocalisationManager.Instance.elected_language_index);
			
			TrophyManager.Write_Data(binWriter);
			
			binWriter.Write(GameDefinitions.DO_TUTORIAL);
			for (int i = 0; i < GameDefinitions.BLOCK_TUTORIALS.Length; i++) {
				binWriter.Write(GameDefinitions.BLOCK_TUTORIALS[i]);
			}
			
			// An empty name is not written. Load reads a name only when bytes remain, so in that
			// case the file ends after the tutorial flags.
			if (!String.IsNullOrEmpty(ScoreManager.local_name))
				binWriter.Write(ScoreManager.local_name);

			memStream.WriteTo(fileStream);
			memStream.Close();
			binWriter.Close();
			fileStream.Close(); 
			memStream.Dispose();
		    fileStream.Dispose(); 
			
			save_dirty = false;
		}
		catch (Exception e)
		{
			Console.WriteLine( e.Message );
			Console.WriteLine("Couldn't save, oh dear :(");
			
		}
	}
	
	public static void Load()
	{
		FileStream fileStream = null;
		try
		{
			fileStream = new FileStream(SAVE_LOCATION+SETTINGS_SAVE,
				FileMode.Open);
			BinaryReader binReader = new BinaryReader( fileStream );
			
			Console.WriteLine("loading status...");		
			
			// sound volumes
			SoundManager.Music_Volume = binReader.ReadSingle();
			SoundManager.Sound_Volume = binReader.ReadSingle();

			ScoreManager.Set_Best_Local_Score( binReader.ReadInt32() );
			
			int language_index = binReader.ReadInt32();
			LocalisationManager.Instance.elected_language = LocalisationManager.Instance.languages[language_index];
			
			Console.WriteLine(" music {0}, score {1}, language {2} ",
				SoundManager.Music_Volume, ScoreManager.Get_Best_Local_Score(), language_index);
			
			TrophyManager.Read_Data(binReader);
			
			// Fields after the trophy data are read only while bytes remain, so a shorter file
			// leaves the current values of the missing fields in place.
			if (binReader.BaseStream.Position < binReader.BaseStream.Length) GameDefinitions.DO_TUTORIAL = binReader.ReadBoolean();
			for (int i = 0; i < GameDefinitions.BLOCK_TUTORIALS.Length; i++) {
				if (binReader.BaseStream.Position < binReader.BaseStream.Length)
					GameDefinitions.BLOCK_TUTORIALS[i] = binReader.ReadBoolean();
			}
			
			if (binReader.BaseStream.Position < binReader.BaseStream.Length)
				ScoreManager.local_name = binReader.ReadString();
			
			binReader.Close();
			fileStream.Close(); 
		}
		catch (Exception e)
		{
			// Any failure ends here, including a missing file or a language index outside the
			// list. Save then writes a new file from the values current at that moment, including
			// any already read.
			if (fileStream != null) fileStream.Close();
			Console.WriteLine( e.Message );
			Console.WriteLine("No save data file or read error. New data file created");
			Save();
		}

	}
}
}
