/*
 * Contract for objects that carry a wvp matrix and its wvp_inv counterpart, and can build a model
 * matrix.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

namespace Surge
{
	public interface IWVPProvider
	{
		Matrix4 CreateModelMatrix();
		
		Matrix4 wvp { get; set; }
		Matrix4 wvp_inv { get; set; }
	}
}
