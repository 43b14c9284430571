/*
 * Supplies spawn positions for an emitter. The base zone returns the origin for every query. The
 * square zone centres a width-by-height rectangle on a tracked DisplayContainer's position, or on
 * its own centre fields when nothing is tracked. It returns a random interior point, the centre,
 * or a random point on one of its four sides.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace Surge
{
	// Emitter Zones /////
	public class ParticleEmitterZone
	{
		public ParticleEmitterZone ()
		{

		}

		public virtual Vector2 Get_Position()
		{
			return Vector2.Zero;
		}

		public virtual Vector2 Get_Position_Edge()
		{
			return Vector2.Zero;
		}

		public virtual Vector2 Get_Position_Centre()
		{
			return Vector2.Zero;
		}
	}

	public class ParticleEmitterZoneSquare : ParticleEmitterZone
	{
		public float centre_x, centre_y, width, height;
		/// <summary>
		/// When set, this overrides centre_x and centre_y in every query, so the zone follows the
		/// container as it moves.
		/// </summary>
		public DisplayContainer position_track;
		public ParticleEmitterZoneSquare ()
		{

		}

		public override Vector2 Get_Position()
		{
			var px = position_track != null ? position_track.PositionX : centre_x;
			var py = position_track != null ? position_track.PositionY : centre_y;
			// x and y are drawn independently within half the width and half the height of the
			// centre; a zero-size zone always yields the centre.
			return new Vector2(JMath.Random(px - width * 0.5f,px + width * 0.5f), JMath.Random(py - height * 0.5f, py + height * 0.5f));
		}

		public override Vector2 Get_Position_Centre()
		{
			var px = position_track != null ? position_track.PositionX : centre_x;
			var py = position_track != null ? position_track.PositionY : centre_y;
			return new Vector2(px,py);
		}

		public override Vector2 Get_Position_Edge()
		{
			// side picks an edge, and height_pos is mapped from 0-1 along that edge. On left and
			// right, x has equal endpoints, so only y varies; on top and bottom, only x varies.
			// For example, with centre 0, width 10, side 2 and height_pos 0.25, x is -2.5 and y is
			// -height/2.
			int side = JMath.RandomI(4);
			float height_pos = JMath.Random();

			var px = position_track != null ? position_track.PositionX : centre_x;
			var py = position_track != null ? position_track.PositionY : centre_y;

			float half_width = width * 0.5f;
			float half_height = height * 0.5f;

			float loc_x = 0, loc_y = 0, loc_x2 = 0, loc_y2 = 0;

			if (side == 0)// Left
			{
				loc_x = px - half_width;
				loc_x2 = px - half_width;
				loc_y = py - half_height;
				loc_y2 = py + half_height;
			}
			else if (side == 1) // Right
			{
				loc_x = px + half_width;
				loc_x2 = px + half_width;
				loc_y = py - half_height;
				loc_y2 = py + half_height;
			}
			else if (side == 2) // Top
			{
				loc_x = px - half_width;
				loc_x2 = px + half_width;
				loc_y = py - half_height;
				loc_y2 = py - half_height;
			}
			else if (side == 3) // Bottom
			{
				loc_x =  px - half_width;
				loc_x2 = px + half_width;
				loc_y = py + half_height;
				loc_y2 = py + half_height;
			}

			return new Vector2(JMath.Map(height_pos, 0, 1, loc_x, loc_x2), JMath.Map(height_pos, 0, 1, loc_y, loc_y2));
		}
	}
}
