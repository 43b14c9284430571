/*
 * Groups six display buckets, one per drawable type, so code such as SurgeGame.Init can take them
 * as one object. The constructor leaves every bucket null, so Init must be called before any
 * bucket is used.
 */
namespace Surge
{
	public class BucketManager
	{
		public DisplayBucket<QuadTexture> quad_textures;
		
		public DisplayBucket<QuadTextureAnim> quad_texture_anims;
		
		public DisplayBucket<QuadColour> quad_colours;
		
		public DisplayBucket<QuadSimple> quad_simples;
		
		public DisplayBucket<LightningString> lightning_strings;
		
		public DisplayBucket<SurgeTile> surge_tiles;
		
		public BucketManager ()
		{
		}
		
		public void Init()
		{
			// Each type gets its own constructor argument, the largest for plain textured quads
			// and the smallest for lightning strings.
			quad_textures = new DisplayBucket<QuadTexture>(250);
			quad_texture_anims = new DisplayBucket<QuadTextureAnim>(100);
			quad_colours = new DisplayBucket<QuadColour>(100);
			quad_simples = new DisplayBucket<QuadSimple>(100);
			surge_tiles = new DisplayBucket<SurgeTile>(100);
			lightning_strings = new DisplayBucket<LightningString>(50);
		}
	}
}
