/*
 * A menu button that draws a second copy of its texture on top as an arrow. The arrow is rotated
 * to one of four directions and dims along with the button when disabled.
 */
using Sce.PlayStation.Core;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;


using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Surge
{
	public class MenuButtonArrow : MenuButton
	{
		protected QuadTexture arrow;

		public MenuButtonArrow()
			: base(TextureDefinitions.ID_BUTTON_ARROW)
		{
			this.arrow = new QuadTexture();
			this.arrow.Texture = TextureDefinitions.ID_BUTTON_ARROW;
			// The arrow reuses the button texture, showing frame 2.
			this.arrow.frame = 2;

			// With touch off, the arrow itself never handles taps.
			this.arrow.touch_enabled = false;

			this.container.Add_Child(this.arrow);
		}

		public ArrowDirection Direction
		{
			set
			{
				// The unrotated frame points left, right is a half turn, and up and down are
				// quarter turns in opposite senses. Any other value keeps the current rotation.
				switch (value)
				{
					case ArrowDirection.LEFT:
						this.arrow.Rotation = 0;
						break;
					case ArrowDirection.RIGHT:
						this.arrow.Rotation = FMath.PI;
						break;
					case ArrowDirection.UP:
						this.arrow.Rotation = FMath.PI * 0.5f;
						break;
					case ArrowDirection.DOWN:
						this.arrow.Rotation = FMath.PI * -0.5f;
						break;
				}
			}
		}

		protected override void Update_Texture()
		{
			base.Update_Texture();

			// arrow is null until this constructor's body runs, so a call to this override made
			// before then must skip it.
			if (this.arrow != null)
			{
				if (this._enabled)
				{
					this.arrow.colour[3] = 1.0f;
				}
				else
				{
					this.arrow.colour[3] = disabled_alpha;
				}
			}
		}
	}
}
