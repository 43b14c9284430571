/*
 * Manages one game-board tile as a set of display quads, an invisible touch quad, up to four edge
 * quads and a particle emitter, keeping their frames, tints, positions and container membership in
 * step with the tile's state. The owner must assign the public containers and the static tile_size
 * before handing in quads through the quad, quad_icon, frenzy_icon and selection_anim setters,
 * since those setters size the quads and add or remove them. State setters feed three private
 * refreshers: Update_Type for icons and type flags, Update_Colour for frames and tint, and
 * Update_Positions for placement with optional shake. Update runs once per frame for colour
 * cycling, animations and shake. Touches on the hit quad are re-raised through touch_handler with
 * the tile as sender.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Surge {
    public class SurgeTile : IBucket, IResetable {

        /// <summary>
        /// These index edge_displays and are the valid values for the edge argument of
        /// Set_Edge_Available, Set_Edge_Unavailable and Get_Edge_Available; any other value falls
        /// outside the four-slot array.
        /// </summary>
        public const int EDGE_TOP = 0;
        public const int EDGE_BOTTOM = 1;
        public const int EDGE_LEFT = 2;
        public const int EDGE_RIGHT = 3;

        /// <summary>
        /// Every tile shares this value, and quads are sized from it when they are assigned, so it
        /// must be set to a positive value first or everything is sized to zero.
        /// </summary>
        public static int tile_size = 0;
            
        public int side;
        public int row;
        public int column;

        public float awarded_points;

        /// <summary>
        /// Handle_Touch raises this with the tile itself as sender, so listeners learn which tile
        /// was touched rather than which quad.
        /// </summary>
        public event EventHandler<TouchEventArgs> touch_handler;

        /// <summary>
        /// The owner assigns these containers, not this class; the quad setters, Selection,
        /// Deselection, Set_Edge_Available and Remove all add to or remove from them, so they must
        /// be non-null before those members are used.
        /// </summary>
        public DisplayContainer tile_container, icon_container, edge_container;
        public ParticleEmitter emitter;

        /// <summary>
        /// Kept beside emitter.zone so the quad setter can resize it and Update_Positions can
        /// recentre it without a cast.
        /// </summary>
        private ParticleEmitterZoneSquare emitter_zone;

        /// <summary>
        /// The hit area is kept separate from display so Update_Touch_Area can grow it past the
        /// tile's bounds without changing how the tile looks.
        /// </summary>
        private QuadSimple quad_touch;
        private QuadTexture display;
        private QuadTexture display_icon;        
        private QuadTextureAnim display_frenzy_icon;
        private QuadTextureAnim _selection_anim;

        /// <summary>
        /// Holds one slot per EDGE_ constant; a null slot means that side has no edge.
        /// </summary>
        private QuadTexture[] edge_displays;
        
        private bool _enabled;

        private float positionX, positionY;

        private bool _shaking;
        private float _shake_intensity;

        private TileType _type;
        /// <summary>
        /// The available getter combines _available with _selectable, and Update_Type recomputes
        /// _selectable on every type change.
        /// </summary>
        private bool _available, _selectable, _selected, _blocking, _coloured;
        /// <summary>
        /// _colour_id is the base colour; the selection and frenzy ids override it in the colour_id
        /// getter and in Get_Frame.
        /// </summary>
        private int  _colour_id, _selection_colour_id, _current_selection_id, _frenzy_colour_id;
        private uint _colour;
        private bool _starred;

        private Vector4 colour_vector = Vector4.One;

        /// <summary>
        /// Holds the cycling state for SWITCHER tiles: Update advances switch_index once per
        /// switch_time of game time, wrapping at switch_count.
        /// </summary>
        private bool do_switch;
        private bool do_frenzy_switch;
        private bool _frenzy;
        private int switch_count;
        private int switch_index;
        private float switch_time;
        private float switch_acc;
        /// <summary>
        /// Sized for the largest switcher, which uses four colours; smaller switchers read only the
        /// first switch_count entries.
        /// </summary>
        private int[] _switch_colours = new int[4];

        /// <summary>
        /// Setting either coordinate moves every part at once through Update_Positions, so callers
        /// never move the child quads directly.
        /// </summary>
        public float PositionX {
            get {
                return positionX;
            }

            set {
                positionX = value;
                Update_Positions();
            }
        }

        public float PositionY {
            get {
                return positionY;
            }

            set {
                positionY = value;
                Update_Positions();
            }
        }

        /// <summary>
        /// Builds the emitter inactive and keeps its square zone for later sizing, and builds the
        /// hit quad invisible with no render flags; the display quads arrive later through the
        /// setters.
        /// </summary>
        public SurgeTile() {
            edge_displays = new QuadTexture[4];

            emitter = new ParticleEmitter();
            emitter.font_id = 8;
            emitter.max_speed = GameDefinitions.BLOCK_SPARKLE_SPEED;
            emitter.damping = GameDefinitions.BLOCK_SPARKLE_DAMP;
            emitter.emit_life = GameDefinitions.BLOCK_SPARKLE_LIFE;
            emitter.emit_text_life = GameDefinitions.SCORE_PARTICLE_LIFE;
            emitter.emit_text_scale = GameDefinitions.SCORE_PARTICLE_SCALE;
            emitter.zone = emitter_zone = new ParticleEmitterZoneSquare();
            emitter.Active = false;

            quad_touch = new QuadSimple();
            quad_touch.Render_Flags = 0;
            quad_touch.Visible = false;

            
        }

        /// <summary>
        /// Swapping the block quad first detaches the old quad and the hit quad and unhooks
        /// Handle_Touch, so the handler is never subscribed twice; assigning null only detaches.
        /// </summary>
        public QuadTexture quad {
            get {
                return display;
            }
            set {
                if (display != null) {
                    quad_touch.touch_handler -= Handle_Touch;
                    tile_container.Remove_Child(display);
                    tile_container.Remove_Child(quad_touch);
                }

                display = value;
                if (display != null) {
                    display.autosize_on_texture_set = false;
                    display.Texture = TextureDefinitions.ID_GAME_BLOCKS;
                    display.SetWidth(tile_size);
                    display.SetHeight(tile_size);
                    quad_touch.SetWidth(tile_size);
                    quad_touch.SetHeight(tile_size);
                    display.touch_enabled = false;
                    quad_touch.touch_enabled = true;
                    quad_touch.touch_handler += Handle_Touch;

                    // The particle zone covers three quarters of the tile, so a 64-pixel tile
                    // emits from a 48 by 48 square.
                    emitter_zone.width = emitter_zone.height = tile_size * 0.75f;

                    // When the container already has children, the block quad goes to the start of
                    // its child list, ahead of the children already there.
                    if(tile_container.Child_Count > 0)
                        tile_container.Add_Child_At(display, 0);
                    else
                        tile_container.Add_Child(display);

                    // The hit quad may still be present from an earlier assignment, so it is added
                    // only once.
                    if(!tile_container.Contains(quad_touch))
                        tile_container.Add_Child(quad_touch);

                    // Update_Colour writes to display, which is why it runs only inside this
                    // non-null branch.
                    Update_Colour();
                }
            }
        }

        /// <summary>
        /// Replacing the icon removes the old one only if icon_container still holds it.
        /// Update_Type then decides whether the new icon is added, based on whether the tile's type
        /// shows an icon.
        /// </summary>
        public QuadTexture quad_icon {
            get {
                return display_icon;
            }
            set {
                if(display_icon != null) {
                    if(icon_container.Contains(display_icon))
                        icon_container.Remove_Child(display_icon);
                }

                display_icon = value;
                if(display_icon != null) {
                    display_icon.autosize_on_texture_set = false;
                    display_icon.Texture = TextureDefinitions.ID_GAME_BLOCK_ICONS;
                    display_icon.touch_enabled = false;//handle touches at the square quad
                    display_icon.SetWidth(tile_size);
                    display_icon.SetHeight(tile_size);
                    display_icon.frame = 0;
                    Update_Type();//will add to root container if should render
                }
            }
        }

        /// <summary>
        /// The frenzy icon is sized by the ratio of its frame width to the block frame width. For
        /// example, a 64-pixel tile with 128-wide frenzy frames and 64-wide block frames gets a 128
        /// by 128 icon. It starts hidden, and Update_Type decides whether to show it.
        /// </summary>
        public QuadTextureAnim frenzy_icon {
            get {
                return display_frenzy_icon;
            }
            set {
                if (display_frenzy_icon != null) {
                    if (icon_container.Contains(display_frenzy_icon))
                        icon_container.Remove_Child(display_frenzy_icon);
                }

                display_frenzy_icon = value;
                if (display_frenzy_icon != null) {
                    display_frenzy_icon.autosize_on_texture_set = false;
                    display_frenzy_icon.Texture = TextureDefinitions.ID_GAME_BLOCK_ICON_FRENZY;
                    display_frenzy_icon.touch_enabled = false;
                    
                    float scale = tile_size * ((float)TextureManager.Instance.Get_Texture_Info(TextureDefinitions.ID_GAME_BLOCK_ICON_FRENZY).frame_width / TextureManager.Instance.Get_Texture_Info(TextureDefinitions.ID_GAME_BLOCKS).frame_width);
                    display_frenzy_icon.SetWidth(scale);
                    display_frenzy_icon.SetHeight(scale);
                    display_frenzy_icon.Visible = false;
                    display_frenzy_icon.frame = 0;
                    Update_Type();//will add to root container if should render
                }
            }
        }

        /// <summary>
        /// The selection animation is sized and rewound here, but it is not added to icon_container
        /// until Selection.
        /// </summary>
        public QuadTextureAnim selection_anim {
            get {
                return _selection_anim;
            }
            set {
                if (selection_anim != null) {
                    if (icon_container.Contains(selection_anim))
                        icon_container.Remove_Child(selection_anim);
                }

                _selection_anim = value;
                if (selection_anim != null) {
                    selection_anim.autosize_on_texture_set = false;
                    selection_anim.Texture = TextureDefinitions.ID_GAME_BLOCK_ELECTRIC;
                    selection_anim.touch_enabled = false;

                    selection_anim.SetWidth(tile_size);
                    selection_anim.SetHeight(tile_size);
                    selection_anim.Visible = true;
                    selection_anim.frame = 0;
                }
            }
        }


        public int selection_colour_id {
            get {
                return _selection_colour_id;
            }
        }

        /// <summary>
        /// Reads return the selection colour while selected, else the frenzy colour during frenzy,
        /// else the base colour; writes change only the base colour.
        /// </summary>
        public int colour_id {
            get {
                if (selected)
                    return _selection_colour_id;
                else if (frenzy)
                    return _frenzy_colour_id;
                else
                    return _colour_id;
            }

            set {
                // The check compares against the base colour, not the getter result, so setting
                // the base colour while selected or in frenzy still takes effect.
                if (_colour_id == value) return;

                _colour_id = value;
                // The id must be a valid index into GameDefinitions.COLOURS.
                _colour = GameDefinitions.COLOURS[_colour_id];
                
                if (display != null) {   
                    Update_Colour();
                }
            }
        }

        /// <summary>
        /// Tiles that Update_Type marks uncoloured (WILDCARD, BOMB, FRENZY) get frame COLOUR_COUNT
        /// from Get_Frame instead of a colour frame.
        /// </summary>
        public bool coloured {
            get {
                return _coloured;
            }

            set {
                if (_coloured == value) return;

                _coloured = value;
                if (display != null) {
                    Update_Colour();
                }
            }
        }

        /// <summary>
        /// Both this setter and Starred rerun Update_Type even when the value is unchanged. The
        /// change has no effect until quad_icon is assigned, because Update_Type returns early
        /// without it.
        /// </summary>
        public TileType type {
            get {
                return _type;
            }

            set {
                _type = value;
                Update_Type();
            }
        }

        public bool Starred {
            get {
                return _starred;
            }

            set {
                _starred = value;
                Update_Type();
            }
        }

        /// <summary>
        /// The hit quad's touch flag follows this value only while a block quad is assigned.
        /// </summary>
        public bool Enabled {
            get {
                return _enabled;
            }
            set {
                _enabled = value;
                if (display != null) {
                    quad_touch.touch_enabled = value;
                    Update_Colour();
                }
            }
        }

        /// <summary>
        /// A ROCK tile, which Update_Type marks unselectable, always reads as unavailable here, so
        /// Update_Colour dims it whatever _available holds.
        /// </summary>
        public bool available {
            get {
                return _available && _selectable;
            }

            set {
                // The check compares against the raw flag, not the getter, so it ignores
                // _selectable.
                if (_available == value) return;

                _available = value;

                if (display != null) {                    
                    Update_Colour();
                }   
            }
        }

        public bool selected {
            get {
                return _selected;
            }

            set {
                if (_selected == value) return;

                _selected = value;

                if (display != null) {
                    Update_Colour();
                }
            }
        }

        public bool selectable {
            get {
                return _selectable;
            }

            set {
                // Setting this does not recolour, and the next Update_Type call overwrites it.
                _selectable = value;               
            }
        }

        public bool blocking {
            get {
                return _blocking;
            }

            set {
                _blocking = value;
                if (display != null) {
                    Update_Colour();
                }
            }
        }

        public bool frenzy {
            get {
                return _frenzy;
            }
        }

        /// <summary>
        /// Holds the colour being selected, or -1 to match any colour. Changing it resizes this
        /// tile's hit area.
        /// </summary>
        public int current_selection_id {
            get {
                return _current_selection_id;
            }

            set {
                _current_selection_id = value;
                Update_Touch_Area();
            }
        }

        /// <summary>
        /// Frenzy_Start hides the icons through Update_Type and switches the frame and emitter to
        /// the frenzy colour through Update_Colour. A block quad must be assigned, because
        /// Update_Colour writes to it.
        /// </summary>
        public void Frenzy_Start(int id) {
            _frenzy = true;
            _frenzy_colour_id = id;
            Update_Type();
            Update_Colour();
        }
        public void Frenzy_End() {
            _frenzy = false;
            Update_Type();
            Update_Colour();
        }

        public void Add() {
            tile_container.Add_Child(quad);
        }

        /// <summary>
        /// Clears the selection and stops touches without removing any quads, so the tile stays
        /// drawn but cannot be picked again.
        /// </summary>
        public void Killed() {
            Deselection();
            if(display != null)
                quad_touch.touch_enabled = false;
        }

        /// <summary>
        /// Detaches the block, icon and frenzy quads; the selection animation and edges are
        /// detached by Deselection and Set_Edge_Unavailable instead.
        /// </summary>
        public void Remove() {
            tile_container.Remove_Child(quad);
            icon_container.Remove_Child(quad_icon);
            if (display_frenzy_icon != null) {

                icon_container.Remove_Child(display_frenzy_icon);
            }
        }

        /// <summary>
        /// Hands the edge quad back to the caller, or returns null if that side had none.
        /// </summary>
        public QuadTexture Set_Edge_Unavailable(int edge) {
            if (edge_displays[edge] != null) {
                QuadTexture returned = edge_displays[edge];
                // Assigning 1 replaces the flags rather than combining them, which drops the bit 2
                // that Set_Edge_Available sets.
                edge_displays[edge].Render_Flags = 1;
                edge_displays[edge] = null;
                edge_container.Remove_Child(returned);
                Update_Touch_Area();
                return returned;
            }
            return null;
        }

        public void Set_Edge_Available(int edge, QuadTexture edge_quad) {
            // Each side holds at most one edge quad, so filling an occupied side throws instead of
            // losing the quad already there.
            if (Get_Edge_Available(edge)) throw new Exception("er memory leak right here");

            edge_displays[edge] = edge_quad;

            edge_quad.autosize_on_texture_set = false;
            edge_quad.Texture = TextureDefinitions.ID_GAME_BLOCKS_EDGES;
            edge_quad.frame = Get_Frame();
            edge_quad.AlignV = QuadAlign.Bottom;
            edge_quad.SetWidth(tile_size);
            // The edge keeps its texture's aspect ratio at tile width. For example, a 64-pixel
            // tile with 128 by 32 frames gives a ratio of 0.5 and a height of 16.
            float ratio = (float)tile_size / TextureManager.Instance.Get_Texture_Info(TextureDefinitions.ID_GAME_BLOCKS_EDGES).frame_width;
            edge_quad.SetHeight(TextureManager.Instance.Get_Texture_Info(TextureDefinitions.ID_GAME_BLOCKS_EDGES).frame_height * ratio);
            edge_quad.touch_enabled = false;
            edge_quad.Render_Flags |= 2;//disregard tiles own offset
            Update_Touch_Area();

            // Each edge is centred on the midpoint of its side and turned a quarter or half turn,
            // so all four sides share the one bottom-aligned sprite. Placement uses the resting
            // position, and Update_Positions applies any shake later.
            switch(edge) {
                case EDGE_TOP:
                    edge_quad.PositionX = positionX;
                    edge_quad.PositionY = positionY - (tile_size * 0.5f);
                    edge_quad.Rotation = 0;
                    break;
                case EDGE_BOTTOM:
                    edge_quad.PositionX = positionX;
                    edge_quad.PositionY = positionY + (tile_size * 0.5f);
                    edge_quad.Rotation = FMath.PI;
                    break;
                case EDGE_LEFT:
                    edge_quad.PositionX = positionX - (tile_size * 0.5f);
                    edge_quad.PositionY = positionY;
                    edge_quad.Rotation = FMath.PI * 1.5f;
                    break;
                case EDGE_RIGHT:
                    edge_quad.PositionX = positionX + (tile_size * 0.5f);
                    edge_quad.PositionY = positionY;
                    edge_quad.Rotation = FMath.PI * 0.5f;
                    break;
            }
            edge_container.Add_Child(edge_quad);

		}


        /// <summary>
        /// Stopping the shake snaps every part back to its resting position at once; while shaking,
        /// Update jitters the tile again each frame.
        /// </summary>
        public void Shake(bool shake, float intensity) {
            _shaking = shake;
            _shake_intensity = intensity;
            if(!_shaking) {
                Update_Positions();
            }
        }

        public bool Get_Edge_Available(int edge) {
            return edge_displays[edge] != null;
        }

        public void Added() { }        
        /// <summary>
        /// Returns the tile to a reusable state. Nulling quad and quad_icon detaches them through
        /// their setters, and the remaining fields are written directly, so no refresher runs
        /// without a display. The type, availability, frenzy icon, selection animation and edge
        /// quads keep their values.
        /// </summary>
        public void Reset() {
            quad = null;
            quad_icon = null;
            side = row = column = 0;
            // COLOUR_COUNT is one past the last colour index that Set_Switch_Colours draws from.
            // So the first later colour_id assignment with any valid id passes the equality check
            // and recolours the tile.
            _colour_id = GameDefinitions.COLOUR_COUNT;
            _selected = false;
            _coloured = true;
            _starred = false;
            _shaking = false;
            _enabled = true;
            _frenzy = false;
            do_switch = false;
            emitter.Active = false;
        }

        /// <summary>
        /// The per-frame step cycles switcher colours, advances the frenzy and selection
        /// animations, and jitters the position while shaking.
        /// </summary>
        public void Update() {
            
            // Cycling pauses while the tile is selected and resumes from the same index. Any time
            // past switch_time is discarded when the timer resets, so with SWITCHER3 the index
            // runs 0, 1, 2, 0, at most one step per switch_time.
            if(do_switch && !selected) {
                switch_acc += Time.game_delta;
                if(switch_acc >= switch_time) {
                    switch_acc = 0;
                    switch_index++;
                    if(switch_index >= switch_count) switch_index = 0;
                    // Assigning through the property recolours the tile whenever a block quad is
                    // present.
                    colour_id = _switch_colours[switch_index];
                }
            }

            if (display_frenzy_icon != null) {
                display_frenzy_icon.Update();
            }
            
            if(selected) {
                selection_anim.Update();
                // Each time the selection animation is seen at frame 0, it is flipped at random on
                // each axis. A result r becomes (r - 0.5) * 2, so 0 gives -1 and 1 gives 1.
                if(selection_anim.frame == 0) {
                    selection_anim.ScaleX = (JMath.RandomI(2) - 0.5f) * 2;
                    selection_anim.ScaleY = (JMath.RandomI(2) - 0.5f) * 2;
                }
            }

            if(_shaking)
                Update_Positions();

            if (_available) {
                float scale = 1;
                float rot = 0;
                if (emitter.Active) {
                    scale = JMath.Clamp(JMath.Map(FMath.Sin(Time.Get_Game_Timer() * FMath.PI * GameDefinitions.BLOCK_PULSE_RATE), -1, 1, 1, 3), 1f, 10f);

                    rot = JMath.Map(FMath.Sin(Time.Get_Game_Timer() * FMath.PI * GameDefinitions.BLOCK_PULSE_RATE), -1, 1, 0, 2);
                }
                Vector3 off = Vector3.Zero;
            }
        }

        /// <summary>
        /// The first selection marks the tile selected, bursts particles, starts the animation and
        /// adds it to icon_container. Selecting a tile that is already selected only recolours it
        /// with the new id. selection_anim must be assigned before this is called.
        /// </summary>
        public void Selection(int id) {
            _selection_colour_id = id;
            if(!_selected) {
                selected = true;
                emitter.Radial_Burst(GameDefinitions.BLOCK_SELECTION_PARTICLE_COUNT, GameDefinitions.BLOCK_SELECTION_PARTICLE_POWER, GameDefinitions.BLOCK_SELECTION_PARTICLE_DAMP, GameDefinitions.BLOCK_SELECTION_PARTICLE_LIFE);
                // Here a result r becomes r - 0.5, so 0 gives -0.5 and 1 gives 0.5, until Update
                // sees frame 0 and replaces these scales.
                selection_anim.ScaleX = JMath.RandomI(2) - 0.5f;
                selection_anim.ScaleY = JMath.RandomI(2) - 0.5f;
                selection_anim.Play();
                icon_container.Add_Child(selection_anim);
                
                
                // Update_Positions places the selection animation only while the tile is selected,
                // so this call must come after selected is set.
                Update_Positions();
            } else {
                Update_Colour();
            }
        }

        /// <summary>
        /// selection_anim must be assigned. Removal is attempted even if the tile was not selected.
        /// </summary>
        public void Deselection() {            
            selected = false;
            icon_container.Remove_Child(selection_anim);            
        } 

        // changes visuals to reflect current type
        private void Update_Type() {
            // Without an icon quad nothing changes, not even _selectable, so type effects wait
            // until quad_icon is assigned.
            if (display_icon == null) return;
            display_icon.Visible = true;
            display_icon.Texture = TextureDefinitions.ID_GAME_BLOCK_ICONS;
            if (display_frenzy_icon != null) {
                display_frenzy_icon.Visible = false;
            }

            // The flags start from their defaults on every call and the switch below overrides
            // them per type; setting coloured may recolour the tile at once through its setter.
            _selectable = true;
            coloured = true;
            do_switch = false;
            do_frenzy_switch = false;
            switch (_type) {
                case TileType.NORMAL:
                    display_icon.Visible = false;
                    break;
                case TileType.ROCK:
                    display_icon.Visible = false;
                    _selectable = false;
                    break;
                case TileType.FREEZE:
                    display_icon.frame = GameDefinitions.TILE_FRAME_FREEZE;
                    break;
                case TileType.WILDCARD:                    
                    display_icon.frame = GameDefinitions.TILE_FRAME_WILDCARD;
                    coloured = false;
                    break;
                // Each switcher picks fresh random colours every time the type is set and shows
                // the first colour immediately.
                case TileType.SWITCHER2:                    
                    display_icon.frame = GameDefinitions.TILE_FRAME_SWITCH2;
                    do_switch = true;
                    switch_count = 2;
                    switch_index = 0;
                    switch_acc = 0;
                    switch_time = GameDefinitions.TILE_SWITCH_TIME_2;
                    Set_Switch_Colours();
                    colour_id = _switch_colours[0];
                    break;
                case TileType.SWITCHER3:
                    display_icon.frame = GameDefinitions.TILE_FRAME_SWITCH3;
                    do_switch = true;
                    switch_count = 3;
                    switch_index = 0;
                    switch_acc = 0;
                    switch_time = GameDefinitions.TILE_SWITCH_TIME_3;
                    Set_Switch_Colours();
                    colour_id = _switch_colours[0];
                    break;
                case TileType.SWITCHER4:
                    display_icon.frame = GameDefinitions.TILE_FRAME_SWITCH4;
                    do_switch = true;
                    switch_count = 4;
                    switch_index = 0;
                    switch_acc = 0;
                    switch_time = GameDefinitions.TILE_SWITCH_TIME_4;
                    Set_Switch_Colours();
                    colour_id = _switch_colours[0];
                    break;
                case TileType.BOMB:                    
                    display_icon.frame = GameDefinitions.TILE_FRAME_BOMB;
                    coloured = false;
                    break;
                case TileType.X2:
                    display_icon.frame = GameDefinitions.TILE_FRAME_X2;
                    break;
                case TileType.X3:
                    display_icon.frame = GameDefinitions.TILE_FRAME_X3;
                    break;
                // A FRENZY tile shows the animated frenzy icon together with a block icon frame;
                // without a frenzy icon it is only made uncoloured.
                case TileType.FRENZY:
                    if (display_frenzy_icon != null) {
                        display_frenzy_icon.Visible = true;
                        display_frenzy_icon.Play();
                        display_icon.frame = GameDefinitions.TILE_FRAME_FRENZY_BAD;
                    }
                    coloured = false;
                    do_frenzy_switch = true;
                    break;
            }

            // While frenzy mode is on, both icons are hidden whatever the type.
            if (frenzy) {
                if(display_frenzy_icon != null)
                    display_frenzy_icon.Visible = false;
                display_icon.Visible = false;
            }

            // The star overrides the other icon frames. It shows outside frenzy, and during frenzy
            // only when the base colour equals the frenzy colour.
            if ((Starred && !frenzy) || 
                (Starred && frenzy && _frenzy_colour_id == _colour_id)) {
                display_icon.Visible = true;
                display_icon.frame = GameDefinitions.TILE_FRAME_STAR;
            }

            // Container membership follows the Visible flags, so a hidden icon is detached rather
            // than kept as an invisible child.
            if (display_icon.Visible && display_icon.parent == null)
                icon_container.Add_Child(display_icon);
            else if(!display_icon.Visible && display_icon.parent != null) {
                if(display_icon.parent != icon_container) Console.WriteLine("somethings amiss");
                icon_container.Remove_Child(display_icon);
            }
            if (display_frenzy_icon != null) {
                if (display_frenzy_icon.Visible && display_frenzy_icon.parent == null)
                    icon_container.Add_Child(display_frenzy_icon);
                else if (!display_frenzy_icon.Visible && display_frenzy_icon.parent != null)
                    icon_container.Remove_Child(display_frenzy_icon);
            }
        }

        /// <summary>
        /// One random offset per call is applied to every part, so all parts jitter together. The
        /// edges keep their half-tile offsets from the jittered centre.
        /// </summary>
        private void Update_Positions() {

            float new_pos_x = positionX;
            float new_pos_y = positionY;

            if (_shaking) {
                new_pos_x += JMath.Random(-_shake_intensity, _shake_intensity);
                new_pos_y += JMath.Random(-_shake_intensity, _shake_intensity);
            }

            quad_touch.PositionX = new_pos_x;
            quad_touch.PositionY = new_pos_y;

            if (display != null) {
                display.PositionX = new_pos_x;
                display.PositionY = new_pos_y;
            }

            if (quad_icon != null) {
                quad_icon.PositionX = new_pos_x;
                quad_icon.PositionY = new_pos_y;
            }

            if(display_frenzy_icon != null) {
                display_frenzy_icon.PositionX = new_pos_x;
                display_frenzy_icon.PositionY = new_pos_y;
            }

            if (selected) {
                selection_anim.PositionX = new_pos_x;
                selection_anim.PositionY = new_pos_y;
            }

            emitter_zone.centre_x = new_pos_x;
            emitter_zone.centre_y = new_pos_y;

            if (edge_displays[EDGE_TOP] != null) {                
                edge_displays[EDGE_TOP].PositionX = new_pos_x;
                edge_displays[EDGE_TOP].PositionY = new_pos_y - (tile_size * 0.5f);
            }
            if (edge_displays[EDGE_BOTTOM] != null) {                
                edge_displays[EDGE_BOTTOM].PositionX = new_pos_x;
                edge_displays[EDGE_BOTTOM].PositionY = new_pos_y + (tile_size * 0.5f);
            }
            if (edge_displays[EDGE_LEFT] != null) {                
                edge_displays[EDGE_LEFT].PositionX = new_pos_x - (tile_size * 0.5f);
                edge_displays[EDGE_LEFT].PositionY = new_pos_y;
            }
            if (edge_displays[EDGE_RIGHT] != null) {                
                edge_displays[EDGE_RIGHT].PositionX = new_pos_x + (tile_size * 0.5f);
                edge_displays[EDGE_RIGHT].PositionY = new_pos_y;
            }
        }

        /// <summary>
        /// The tint starts white, dims to TILE_INACTIVE_UNIT when the tile is unavailable, and dims
        /// to half of that when it is disabled, with the disabled case winning. display must be
        /// non-null.
        /// </summary>
        private void Update_Colour() {
            colour_vector.A = 1;
            colour_vector.R = 1;
            colour_vector.G = 1;
            colour_vector.B = 1;

            if (!available) {
                colour_vector.R = colour_vector.G = colour_vector.B = GameDefinitions.TILE_INACTIVE_UNIT;
            }

            if (!_enabled) {
                colour_vector.R = colour_vector.G = colour_vector.B = GameDefinitions.TILE_INACTIVE_UNIT * 0.5f;
            }

            // Edges take the unselected frame, while the block uses the frame 8 further along when
            // selected. For example, selection colour 3 gives edge frame 3 and block frame 11.
            int frame = Get_Frame();
            if (display_icon != null) {
                // Only the RGB entries are set, to black over a selected tile and white otherwise;
                // alpha is left unchanged.
                display_icon.colour[0] = display_icon.colour[1] = display_icon.colour[2] = selected ? 0 : 1;
            }
            if (display_frenzy_icon != null) {
                display_frenzy_icon.Set_Colour(colour_vector);
            }
            for (int i = 0; i < edge_displays.Length; i++) {
                if (edge_displays[i] != null) {
                    edge_displays[i].frame = frame;
                    edge_displays[i].Set_Colour(colour_vector);
                }
            }

            if (selected) {
                frame += 8;
            }
            // The colour_id getter is used here, so particles take the selection or frenzy colour
            // while either applies.
            emitter.colour = GameDefinitions.COLOURS[colour_id];
            display.frame = frame;
            display.Set_Colour(colour_vector);
        }

        /// <summary>
        /// Each side that has an edge is pushed out by the factor TILE_SELECTION_PAD_OUT, but only
        /// when this tile is unselected and its colour matches the current selection or the
        /// selection id is -1. Otherwise each side sits half a tile from the centre; on a 64-pixel
        /// tile the unpadded left is -32 and the padded left is -32 times the factor.
        /// </summary>
        private void Update_Touch_Area() {
            if (display == null) return;
            bool curr_select_this = (colour_id == _current_selection_id || _current_selection_id == -1) && !selected;            

            float left = edge_displays[EDGE_LEFT] != null && curr_select_this ? GameDefinitions.TILE_SELECTION_PAD_OUT * tile_size * -0.5f : 1 * tile_size * -0.5f;
            float right = edge_displays[EDGE_RIGHT] != null && curr_select_this ? GameDefinitions.TILE_SELECTION_PAD_OUT * tile_size * 0.5f : 1 * tile_size * 0.5f;
            float top = edge_displays[EDGE_TOP] != null && curr_select_this ? GameDefinitions.TILE_SELECTION_PAD_OUT * tile_size * -0.5f : 1 * tile_size * -0.5f;
            float bottom = edge_displays[EDGE_BOTTOM] != null && curr_select_this ? GameDefinitions.TILE_SELECTION_PAD_OUT * tile_size * 0.5f : 1 * tile_size * 0.5f;

            // The corners are set in order top-left, top-right, bottom-right, bottom-left.
            quad_touch.SetVertexPosition(0, left, top);
            quad_touch.SetVertexPosition(1, right, top);
            quad_touch.SetVertexPosition(2, right, bottom);
            quad_touch.SetVertexPosition(3, left, bottom);
        }

        /// <summary>
        /// Re-raises the touch with this tile as sender; with no subscribers the touch is dropped.
        /// </summary>
        private void Handle_Touch(object sender, TouchEventArgs args) {
            if(touch_handler != null) {
                touch_handler(this, args);
            }
        }

        /// <summary>
        /// Draws without replacement from 0 to COLOUR_COUNT - 1, so the four entries are distinct.
        /// This needs COLOUR_COUNT to be at least four, because the draw otherwise reaches an empty
        /// list.
        /// </summary>
        private void Set_Switch_Colours() {
            List<int> colours = new List<int>(GameDefinitions.COLOUR_COUNT);
            for(int i=0; i < GameDefinitions.COLOUR_COUNT; i++) {
                colours.Add(i);
            }
            for(int i=0; i < _switch_colours.Length; i++) {
                int idx = JMath.RandomI(colours.Count);
                _switch_colours[i] = colours[idx];
                colours.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Later checks win: the ROCK frame COLOUR_COUNT + 1 beats the frenzy colour, which beats
        /// the selection colour, which beats the uncoloured frame COLOUR_COUNT, which beats the
        /// colour_id getter. For example, a selected uncoloured wildcard with selection id 2 gives
        /// frame 2.
        /// </summary>
        public int Get_Frame() {
            int frame = colour_id;
            if (!_coloured)
                frame = GameDefinitions.COLOUR_COUNT;
            if (_selected)
                frame = _selection_colour_id;
            if (_frenzy)
                frame = _frenzy_colour_id;
            if (type == TileType.ROCK) {
                frame = GameDefinitions.COLOUR_COUNT + 1;
            }
            return frame;
        }
    }

    /// <summary>
    /// Adds no members to EventArgs.
    /// </summary>
    public class SurgeTimerEventArgs : EventArgs {
        public SurgeTimerEventArgs() {
        }
    }
}
