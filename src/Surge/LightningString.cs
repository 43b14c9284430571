/*
 * Provides a line drawn as lightning through a list of points, with drawing, failed and die states
 * and small white pulse quads that run back along its segments. Setting drawing or failed
 * recolours the line. Failing starts a fade, and after the fade die is set so the owner can remove
 * the line. Die must be called before the line is discarded so that its pulse quads leave the
 * display.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;



namespace Surge
{
	public class PulseInfo
	{
		public Display		display;
		public float		age;
		public float		life;
		public int		index;
		public float		unit;
	}


	public class LightningString: LineString
	{
		/// <summary>
		/// Changed only by the drawing setter, as the inverse of drawing.
		/// </summary>
		public bool can_intersect
		{
			get;
			private set;
		}

		public int	id;		// used for deleting this line from a list
		public int	colour_id;

		/// <summary>
		/// Time since failing. The field age holds the fade length, which starts as
		/// LINE_FAIL_SHOW_TIME.
		/// </summary>
		public float	life;
		public float	age;
		public bool	die;

		private	bool	_drawing;
		private	bool	_failed;

		private	float		pulse_acc;
		private List< PulseInfo >	pulses;


		public LightningString() : this(2)
		{
		}

		public LightningString( int point_count ) : base( point_count )
		{
			age = GameDefinitions.LINE_FAIL_SHOW_TIME;
			die = false;

			pulses = new List< PulseInfo >();
		}


		public bool drawing
		{
			get { return _drawing; }
			set
			{
				_drawing = value;
				can_intersect = !value;
				Update_Colour();
			}
		}

		public bool failed
		{
			get { return _failed; }
			set
			{
				// Resets life only when failed goes from false to true, so setting it twice does
				// not restart the fade.
				if ( value == true && _failed == false ) life = 0;
				_failed = value;
				Update_Colour();
			}
		}


		public override void Reset()
		{
			base.Reset();
			_failed = false;
			die = false;
			pulse_acc = JMath.Random( 0.5f, 1.5f );
		}


		public void Die()
		{
			while ( pulses.Count > 0 )
			{
				Remove_Pulse( 0 );
			}
		}


		public void Update()
		{
			float		alpha;

			// Fail animation stage
			if ( _failed == true && die == false )
			{
				life += Time.game_delta;

				// Maps life/age from the range 0.5–1.0 onto alpha 1–0. For example, with age 2 and
				// life 1.5 the ratio is 0.75, which gives alpha 0.5.
				alpha = JMath.Map( life / age, 0.5f, 1.0f, 1.0f, 0f );
				colour[3] = alpha;
				on_screen_colour[3] = alpha;

				if ( life > age )
				{
					die = true;
				}
			}


			// Scrolling dots to ' show direction' for power stones
			if ( die == false )
			{
				// Spawns a pulse after a random wait between 0.5 and 1.5.
				pulse_acc -= Time.game_delta;
				if ( pulse_acc <= 0 )
				{
					New_Pulse();
					pulse_acc = JMath.Random( 0.5f, 1.5f );
				}

				if ( pulses.Count > 0 )
				{
					PulseInfo	p;
					for ( int i = pulses.Count - 1; i >= 0; i-- )
					{
						p = pulses[i];
						p.age += Time.game_delta;
						if ( p.age > p.life )
						{
							// get how many segments are 'spare'
							p.index -= (int) (p.age / p.life);
							p.age %= p.life;
							if ( p.index < 0 )
							{
								Remove_Pulse( i );
								continue;
							}
						}

						// update the position of the dot now
						p.display.PositionX = JMath.Map( p.age, 0f, p.life, positions[(p.index+1)*2], positions[p.index*2] );
						p.display.PositionY = JMath.Map( p.age, 0f, p.life, positions[1 + (p.index+1)*2], positions[1 + p.index*2] );
					} // for pulses
				} // if pulses.Count > 0
			}
		}


		private void Update_Colour()
		{
			uint		unselected_colour = 0xFF000000 + GameDefinitions.DIM_COLOURS[ colour_id ];
			uint		selected_colour = 0xFF000000 + GameDefinitions.COLOURS[ colour_id ];
			uint		failed_colour = 0xFFFF0000;

			uint		on_screen_unselected_colour = 0xFF000000 + GameDefinitions.ON_SCREEN_LINE_COLOUR_DIM;
			uint		on_screen_selected_colour = 0xFF000000 + GameDefinitions.ON_SCREEN_LINE_COLOUR;
			uint		on_screen_failed_colour = 0xFFFF0000;

			uint		colour;
			uint		on_screen_colour;

			// Drawing takes priority, so a line shows red only once it has stopped drawing and has
			// failed.
			if ( _drawing == true )
			{
				colour = unselected_colour;
				on_screen_colour = on_screen_unselected_colour;
			}
			else if ( _failed == false )
			{
				colour = selected_colour;
				on_screen_colour = on_screen_selected_colour;
			}
			else
			{
				colour = failed_colour;
				on_screen_colour = on_screen_failed_colour;
			}

			Set_Colour( colour );
			Set_On_Screen_Colour( on_screen_colour );
		}


		private void New_Pulse()
		{
			if ( parent != null )
			{
				QuadSimple	quad = new QuadSimple();
				quad.Set_Colour( 0xFFFFFFFF );
				quad.SetWidth( 25 );
				quad.SetHeight( 25 );
				quad.Render_Flags = RenderControl.RENDER_FLAG_OFF_SCREEN;

				PulseInfo		pulse = new PulseInfo();
				pulse.display = quad;
				pulse.unit = 0;
				// A pulse starts on the last segment and walks toward the first.
				pulse.index = num_points - 2;
				pulse.life = JMath.Random( 0.030f, 0.050f );

				pulses.Add( pulse );

				((DisplayContainer) parent).Add_Child( quad );
			}
		}


		private void Remove_Pulse( int index )
		{
			((DisplayContainer) ((VertexDisplay) pulses[index].display).parent).Remove_Child( pulses[index].display );
			pulses.RemoveAt( index );
		}
	}
}
