/*
 * Builds every shader wrapper once, as a singleton reached through Instance. Initialise constructs
 * it, and the constructor registers Instance before calling Init. Init loads each program from
 * Definitions.SHADER_LOCATION plus its ShaderDefinitions file name and wraps it. It calls Init on
 * the wrappers only after all of them exist, and callers then read the public fields.
 */
using System;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
    public class ShaderManager
    {
        /// <summary>
        /// Set by the constructor and null until Initialise has run.
        /// </summary>
        public static ShaderManager Instance;
        
        public TextureShader     texture_shader;
        public SimpleShader      simple_shader;
        public LineShader        line_shader;
        public FontShader	 font_shader;
        public PointShader       point_shader;
        public ParticleTriangleShader tri_shader;
        public OffScreenTextureShader off_shader;
        public ColourReplaceShader replace_shader;
        public ColourShader          colour_shader;
        public BlurShader            blur_shader;
		
        public ShaderManager()
        {
            // A second construction throws, so the first instance and its shaders stay in place.
            if(Instance != null) {
                throw new Exception("ShaderManager already instantiated");
            }
            Instance = this;
            Init ();
        }
        /// <summary>
        /// The new object is not returned; callers reach it through Instance.
        /// </summary>
        public static void Initialise() {
            new ShaderManager ();
        }
        private void Init() {
            // be careful not to construct shader using same ShaderProgram for two Shader Wrapper instances.
            // ids would overlap! best not to reuse it once its been used to construct a shader.
            simple_shader   = new SimpleShader(new ShaderProgram(Definitions.SHADER_LOCATION + ShaderDefinitions.SHADER_SIMPLE));            
            texture_shader  = new TextureShader(new ShaderProgram(Definitions.SHADER_LOCATION + ShaderDefinitions.SHADER_TEXTURE));
            line_shader     = new LineShader(new ShaderProgram(Definitions.SHADER_LOCATION + ShaderDefinitions.SHADER_LINE));
            font_shader     = new FontShader(new ShaderProgram(Definitions.SHADER_LOCATION + ShaderDefinitions.SHADER_FONT));
            point_shader    = new PointShader(new ShaderProgram(Definitions.SHADER_LOCATION + ShaderDefinitions.SHADER_POINT));
            tri_shader      = new ParticleTriangleShader(new ShaderProgram(Definitions.SHADER_LOCATION + ShaderDefinitions.SHADER_TRI));
            off_shader      = new OffScreenTextureShader(new ShaderProgram(Definitions.SHADER_LOCATION + ShaderDefinitions.SHADER_OFF));
            replace_shader  = new ColourReplaceShader(new ShaderProgram(Definitions.SHADER_LOCATION + ShaderDefinitions.SHADER_REPLACE));
            colour_shader   = new ColourShader(new ShaderProgram(Definitions.SHADER_LOCATION + ShaderDefinitions.SHADER_COLOUR));
            // Four fresh programs go to the blur wrapper in the order Blur, Blur_V, Blur_H,
            // Blur_C, with vertical before horizontal.
            blur_shader     = new BlurShader(
                                    new ShaderProgram(Definitions.SHADER_LOCATION + ShaderDefinitions.SHADER_BLUR),
                                    new ShaderProgram(Definitions.SHADER_LOCATION + ShaderDefinitions.SHADER_BLUR_V),
                                    new ShaderProgram(Definitions.SHADER_LOCATION + ShaderDefinitions.SHADER_BLUR_H),
                                    new ShaderProgram(Definitions.SHADER_LOCATION + ShaderDefinitions.SHADER_BLUR_C));
            // Every wrapper has been constructed before any Init runs.
            simple_shader.Init();
            texture_shader.Init();
            line_shader.Init();
            font_shader.Init();
            off_shader.Init();
            point_shader.Init();
            tri_shader.Init();
            replace_shader.Init();
            colour_shader.Init();
            blur_shader.Init();
        }
    }
}
