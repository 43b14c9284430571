/*
 * Wraps a ShaderProgram and gives subclasses virtual hooks to bind it, set the
 * world-view-projection matrix, claim shader clients and render a list of them. The default
 * Can_Render returns false, so a plain BaseShader claims no client.
 */
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;
using System.Collections.Generic;

namespace Surge
{
	public class BaseShader
	{
        public int id;
        public ShaderProgram program;

        public BaseShader(ShaderProgram shader_program)
		{
            program = shader_program;
        }

        public virtual void Init()
        {
        }

		public virtual void Set_Program(GraphicsContext graphics)
		{
			graphics.SetShaderProgram(program);
		}

		public virtual void Set_WVP(ref Matrix4 wvp)
        {
        }

        public virtual bool Can_Render(IShaderClient client)
        {
            return false;
        }

        public virtual void Render(GraphicsContext graphics, Camera2D camera, LinkedList<IShaderClient> list, uint flags)
        {
        }

    }
}
