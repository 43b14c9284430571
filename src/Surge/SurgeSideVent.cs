/*
 * Models one vent on either side of the screen. Init builds a backing quad, a colour-replaced
 * release animation, a particle emitter, an invisible touch quad and a tutorial arrow; for any
 * side other than 0 these are mirrored. A touch or a call to Open opens an available vent, and
 * Update then counts open_acc down and closes it unless it is kept open. Enabled and Available
 * gate this by hiding or recolouring the visuals and switching touch off. Each state change is
 * reported through change_handler as a SurgeVentEventArgs, so a listener must be attached before
 * the vent is opened, closed or made available.
 */
using System;

using Sce.PlayStation.Core;

namespace Surge {
	
	/// <summary>
	/// Class used for vent related events.
	/// </summary>
	public class SurgeVentEventArgs : EventArgs {
		/// <summary>
		/// This is the change that raised the event. This class raises only VENT_OPENED,
		/// VENT_CLOSED, VENT_AVAILABLE and VENT_UNAVAILABLE.
		/// </summary>
		public SurgeVentEventType type;

		public SurgeVentEventArgs (SurgeVentEventType type) {
			this.type = type;
		}
	}
	
	/// <summary>
	/// Main vent class. Holds vent information and functionality.
	/// </summary>
	public class SurgeSideVent {
		/// <summary>
		/// Open, Close and Make_Available invoke this without a null check. Only Make_Unavailable
		/// tests it first.
		/// </summary>
		public event EventHandler<SurgeVentEventArgs> change_handler;
		
		public ParticleEmitter emitter;
		
		public int side;
		public int id;
		
		/// <summary>
		/// Open copies one of these into open_acc, the paired value when paired is true. The value
		/// must be in the same units as Time.game_delta, which Update subtracts from it.
		/// </summary>
		public float vent_open_time;
		public float vent_pair_open_time;
		
		/// <summary>
		/// This flag gates only the sound that Make_Available plays.
		/// </summary>
		public bool play_sounds;
		
		private Vector2 position;
		private bool arrow_on;
		private SurgeTutorialArrow tut_arrow;
		
		/// <summary>
		/// When true, Update skips the countdown, so the vent stays open until Close is called,
		/// directly or through Make_Unavailable.
		/// </summary>
		private bool stay_open;
		private float open_acc;
		
		private bool _open;
		private bool _paired;
		
		private DisplayContainer container;
		
		//Visuals
		private QuadSimple touch_quad;
		private QuadTexture quad;
		private QuadTextureAnim release_anim;
		
		private bool _available = true; // If it is accessible to the user for manipulation
		private bool _enabled;	// If it is usable - false for extra vents un-avialable until a stage change is made
		
		/// <summary>
		/// This is set when a finger goes down on or slides onto the touch quad, and cleared on
		/// lift or slide-out. It does not depend on whether the vent actually opened.
		/// </summary>
		public bool touched { get; private set;}
		
		public bool Kept_open {
			get {
				return stay_open;
			}
			set {
				stay_open = value;
			}
		}
		
		/// <summary>
		/// Disabling makes the vent unavailable, which closes it first. Enabling does not restore
		/// availability; that needs a later Available = true.
		/// </summary>
		public bool Enabled {
			get {
				return _enabled;
			}
			set {
				_enabled = value;
				
				if (!_enabled) {
					if (Available) {
						Make_Unavailable();
					}
				}
				
				Update_Vent_Colour();
			}
		}
		
		public SurgeSideVent () {
			
		}
		
		/// <summary>
		/// Init must run once before Update, Open, Show_Arrow or the Enabled and Available setters,
		/// since all of them use the objects it creates here. It also needs TextureDefinitions
		/// registered, because it reads frame sizes for the vent textures.
		/// </summary>
		public void Init(int side_id, int vent_id, float vent_height, DisplayContainer display_container, DisplayContainer touch_container, 
		                 Vector2 vent_position){
			
			side = side_id;
			id = vent_id;
			position = vent_position;
			
			container = display_container;
			
			//Vent Backing
			this.quad = new QuadTexture();
			this.quad.autosize_on_texture_set = false;
			this.quad.PositionX = vent_position.X;
			this.quad.PositionY = vent_position.Y;
			
			this.quad.Texture = TextureDefinitions.ID_VENT_EMPTY;
			
			//Vent Release
			this.release_anim = new QuadTextureColourReplace();
			this.release_anim.autosize_on_texture_set = false;
			this.release_anim.Set_Playback_Rate(1.0f);//anim rate
			
			this.release_anim.PositionX = vent_position.X;
			this.release_anim.PositionY = vent_position.Y;
			
			release_anim.Texture = TextureDefinitions.ID_VENT_RELEASE;
			release_anim.Render_Flags |= (uint)RenderFlags.PER_VERTEX_COLOUR_DISABLED;
			
			//Particle Emitter
			ParticleEmitterZoneSquare zone = new ParticleEmitterZoneSquare();
			zone.centre_x = vent_position.X;
			zone.centre_y = vent_position.Y;
			zone.height = vent_height * 0.7f;
			
			//Tutorial arrow
			tut_arrow = new SurgeTutorialArrow();
			tut_arrow.position_y = vent_position.Y;
			// On side 0 the arrow sits at a positive X inset and is angled 90 degrees. Every other
			// side mirrors this with a negative inset and 270 degrees.
			if (side_id == 0) {
				tut_arrow.position_x = vent_position.X + GameDefinitions.VENT_ARROW_INSET;
				tut_arrow.angle = 90.0f;
			}
			else {
				tut_arrow.position_x = vent_position.X - GameDefinitions.VENT_ARROW_INSET;
				tut_arrow.angle = 270.0f;
			}
			
			emitter = new ParticleEmitter();
			emitter.zone = zone;
			emitter.colour = GameDefinitions.COLOURS[vent_id];
			
			float x_speed = 300.0f;
			
			emitter.max_speed_y = 5.0f;
			emitter.min_speed_y = -5.0f;
			
			emitter.damping = 0.95f;
			
			emitter.emit_life = 0.8f;

			// Side 0 emits with x speeds from 30 to 300 (0.1 × 300) and shifts the zone centre 20
			// units toward +X. Other sides use -300 to -30 and shift 20 units toward -X.
			if(side_id == 0) {
				emitter.max_speed_x = x_speed;
				emitter.min_speed_x = x_speed * 0.1f;
				
				zone.centre_x += 20.0f;
			}
			else {
				emitter.max_speed_x = -x_speed * 0.1f;
				emitter.min_speed_x = -x_speed;
				
				zone.centre_x -= 20.0f;
			}
			
			//Touch Vents
			touch_quad = new QuadSimple();
			touch_quad.Render_Flags = 0;
			
			touch_quad.Visible = false;
			touch_quad.touch_enabled = true;
			touch_quad.touch_handler += Handle_Vent_Touch;
			
			touch_quad.PositionX = vent_position.X;
			touch_quad.PositionY = vent_position.Y;
			
			// Both branches align left. Other sides flip all three quads with ScaleX -1, so they
			// extend from the vent position in the opposite direction.
			if(side == 0) {
				quad.AlignH = QuadAlign.Left;
				release_anim.AlignH = QuadAlign.Left;
				touch_quad.AlignH = QuadAlign.Left;
				
				quad.ScaleX = 1.0f;
				release_anim.ScaleX = 1.0f;
				touch_quad.ScaleX = 1.0f;
			}
			else {
				quad.AlignH = QuadAlign.Left;
				release_anim.AlignH = QuadAlign.Left;
				touch_quad.AlignH = QuadAlign.Left;
				
				quad.ScaleX	= -1.0f;
				release_anim.ScaleX = -1.0f;
				touch_quad.ScaleX = -1.0f;
			}
			
			Update_Texture();
			
			// The textures must already be assigned for these lookups. Each quad is scaled to
			// vent_height while keeping its frame's aspect ratio: for example, a frame 32 wide and
			// 128 high with vent_height 256 gives scale 2 and width 64.
			float vent_scale = vent_height / TextureManager.Instance.Get_Texture_Info(quad.Texture).frame_height;
			float rel_scale = vent_height / TextureManager.Instance.Get_Texture_Info(release_anim.Texture).frame_height;
			
			quad.SetWidth(TextureManager.Instance.Get_Texture_Info(quad.Texture).frame_width * vent_scale);
			quad.SetHeight(vent_height);
			
			// The touch area is a square with side vent_height, regardless of the texture widths.
			touch_quad.SetWidth(vent_height);
			touch_quad.SetHeight(vent_height);
			
			release_anim.SetWidth(TextureManager.Instance.Get_Texture_Info(release_anim.Texture).frame_width * rel_scale);
			release_anim.SetHeight(vent_height);
			
			// This runs while _enabled is still false, so the quads start hidden with the disabled
			// frame and colour. The Enabled = true at the end shows and colours them.
			Update_Vent_Colour();
			
			quad.blend_enabled = release_anim.blend_enabled = true;

			// release_anim is added to the container before quad. Make_Available later reinserts
			// it at index 0, at the front of the children.
			touch_container.Add_Child(touch_quad);
			
			container.Add_Child(this.release_anim);
			container.Add_Child(this.quad);
			
			Enabled = true;
		}
		
		public bool Available {
			get {
				return _available;
			}
			set {
				// Only an actual change does anything. Setting true on a disabled vent is ignored,
				// because becoming available also requires _enabled.
				if(value && value != _available && _enabled) {
					Make_Available();
				}
				else if(!value && value != _available) {
					Make_Unavailable();
				}
			}
		}
		
		/// <summary>
		/// Update subtracts Time.game_delta from open_acc on each call. For example, with open_acc
		/// 1.0 and deltas of 0.4, the value goes 0.6, 0.2, then -0.2, and the vent closes on the
		/// third call.
		/// </summary>
		public void Update() {
			if(_open && !stay_open) {
				open_acc -= Time.game_delta;
				
				if(open_acc < 0.0f) {
					Close();
				}
			}
			if(arrow_on) {
				// The arrow shows only while a touch could open the vent.
				tut_arrow.display.Visible = (_available && _enabled && !_open);
				tut_arrow.Update();
			}
			if(release_anim.Visible) {
				release_anim.Update();
				
				// After the vent becomes unavailable, Update_Texture plays the release animation
				// back to frame 0. Once it gets there, it is stopped and taken out of the
				// container until Make_Available puts it back.
				if(!_available && release_anim.frame == 0) {
					release_anim.Stop();
					container.Remove_Child(this.release_anim);
				}
			}
		}
		
		public bool Is_Open {
			get {
				return _open;
			}
		}
		
		/// <summary>
		/// In the first branch, a closed and available vent opens with the paired or single
		/// duration and raises VENT_OPENED. In the second branch, a vent that is already open and
		/// unpaired, when asked to pair, only resets its timer and emitter and raises no event.
		/// </summary>
		public void Open(bool keep_open, bool paired) {
			//If scenario dictates (band bonus or vent available when not previous vent)
			if(_available && !_open) {
				_open = true;
				stay_open = keep_open;
				open_acc = (paired) ? vent_pair_open_time : vent_open_time;
				_paired = paired;

				Update_Texture();
				
				emitter.intenstity = (!paired) ? GameDefinitions.VENT_EMIT_RATE_OPEN : GameDefinitions.VENT_EMIT_RATE_PAIR;
				emitter.Active = true;
				emitter.Burst(20, 5.0f, 0.9f, 0.8f);
				
				TrophyManager.Vent_Opened();
				
				change_handler(this, new SurgeVentEventArgs(SurgeVentEventType.VENT_OPENED));
			}
			//Band bonus = Already vent open and now paired
			else if(_open && paired && !_paired) {
				open_acc = vent_pair_open_time;
				emitter.intenstity = GameDefinitions.VENT_EMIT_RATE_PAIR;
				emitter.Active = true;
				emitter.Burst(20, 10.0f, 0.7f, 0.8f);
			}
		}

		/// <summary>
		/// Close does nothing when the vent is already closed, so VENT_CLOSED is never raised twice
		/// in a row.
		/// </summary>
		public void Close() {
			if(_open) {
				emitter.Active = false;
				_open = false;
				
				Update_Texture();
				
				change_handler(this, new SurgeVentEventArgs(SurgeVentEventType.VENT_CLOSED));
			}
		}
		
		/// <summary>
		/// The arrow's size and inset both follow scale; for example, scale 0.5 halves
		/// VENT_ARROW_INSET. The arrow is added to the given container only if that container does
		/// not already hold it.
		/// </summary>
		public void Show_Arrow (DisplayContainer container, float scale) {
			tut_arrow.display.ScaleX = tut_arrow.display.ScaleY = scale;
			
			if (side == 0) {
				tut_arrow.position_x = release_anim.PositionX + (GameDefinitions.VENT_ARROW_INSET * scale);
			}
			else {
				tut_arrow.position_x = release_anim.PositionX - (GameDefinitions.VENT_ARROW_INSET * scale);
			}
			
			if(!container.Contains(tut_arrow.display))
				container.Add_Child(tut_arrow.display);
			
			arrow_on = true;
		}
		
		/// <summary>
		/// This detaches the arrow from whichever container currently holds it, which need not be
		/// the one passed to Show_Arrow.
		/// </summary>
		public void Hide_Arrow () {
			if(tut_arrow.display.parent != null)
			((DisplayContainer)tut_arrow.display.parent).Remove_Child(tut_arrow.display);
			
			arrow_on = false;
		}
		
		private void Make_Available() {
			if(!_available) {
				_available = true;
				Update_Texture();
				
				touch_quad.touch_enabled = true;
				// The release animation is rewound to frame 0 and then inserted at the front of
				// the container's children.
				release_anim.Stop(0);
				
				container.Add_Child_At(this.release_anim, 0);
				
				if(play_sounds)
					SoundManager.Play_Sound(SoundDefinitions.ID_VENT_AVAILABLE, 10L);
				
				change_handler(this, new SurgeVentEventArgs(SurgeVentEventType.VENT_AVAILABLE));
			}
		}
		
		private void Make_Unavailable() {
			// Closing first makes listeners receive VENT_CLOSED before VENT_UNAVAILABLE. It also
			// means Update_Texture below sees _open as false and plays the animation back to frame
			// 0.
			Close();

			if(_available) {
				_available = false;
				Update_Texture();
				
				touch_quad.touch_enabled = false;
				
				if(change_handler != null)
					change_handler(this, new SurgeVentEventArgs(SurgeVentEventType.VENT_UNAVAILABLE));
			}
		}
		
		private void Update_Texture () {
			
			if(_open) {
				release_anim.Play_Into_Loop(20, 12);
			}
			else {
				release_anim.Play_To(0);
			}
		}
		
		private void Update_Vent_Colour() {
			if(_enabled) {
				// The vent id selects both the backing frame and the COLOURS entry. Adding
				// 0xFF000000 fills the top byte of that entry before it is passed to Set_Colour.
				quad.frame = id;
				release_anim.Set_Colour(0xFF000000 + GameDefinitions.COLOURS[id]);
				
				quad.Visible = true;
				release_anim.Visible = true;
			}
			else {
				quad.Visible = false;
				release_anim.Visible = false;
				
				// A disabled vent uses frame COLOUR_COUNT, which is one past the last id-based
				// frame when ids run from 0 to COLOUR_COUNT - 1, and a fixed replacement colour.
				quad.frame = GameDefinitions.COLOUR_COUNT;
				release_anim.Set_Colour(0xFF999999);
			}
		}
		
		private void Handle_Vent_Touch(object sender, TouchEventArgs args) {

			// Touching down or sliding onto the vent opens it only when it is available, and Open
			// ignores the call if the vent is already open.
			if(args.touch_type == TouchEventType.TOUCH_DOWN || args.touch_type == TouchEventType.TOUCH_MOVE_OVER) {
				if(_available) {
					Open(false, false);
				}

				touched = true;
			}
			else if(args.touch_type == TouchEventType.TOUCH_UP || args.touch_type == TouchEventType.TOUCH_MOVE_OUT) {
				
				touched = false;
			}
		}
	}
}
