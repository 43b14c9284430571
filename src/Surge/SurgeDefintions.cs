/*
 * Groups compile-time constants: an intended screen width and height, the path of the localisation
 * XML file, and three web address strings.
 */
namespace Surge
{
	public class SurgeDefintions
	{
		
		public const int INTENDED_WIDTH = 1196;
		public const int INTENDED_HEIGHT = 720;
		
		public const string LOCALISATION_LOCATION = "/Application/assets/localisation/localisation.xml";
		
		public const string URL_VELOCITY = "http://www.game-one.example";
		public const string URL_COCONUT = "http://www.game-two.example";
		public const string URL_FUEL = "http://www.studio.example/games/fuel-tiracas";
		
	}
}
