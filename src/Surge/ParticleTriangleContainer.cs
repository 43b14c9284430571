/*
 * Breaks a textured rectangle into triangle particles and keeps them as one drawable for
 * ParticleTriangleShader. Shatter_Box takes pooled TriangleParticles, each spanning a random break
 * point near the box centre and two neighbouring points on the box edge. It gives each one outward
 * velocities and texture coordinates from a sprite frame, then moves it into active_tris. Update
 * ages the triangles and returns dead ones to the pool, and PopulateBuffer packs the live ones
 * into the vertex buffer before each draw. Init must run before any other call, since it creates
 * the pool, the list and the arrays.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	public class ParticleTriangleContainer : Display
	{
		/// <summary>
		/// Upper bound on live triangles; the pool, the list and the arrays are all sized from it.
		/// </summary>
		public const int MAX_TRIS = 300;
		
		public float shatter_life;
		public float shatter_throw_min;
		public float shatter_throw_max;
		public float shatter_throw_point_variance;
		public float shatter_throw_damp;
		public float shatter_centre_throw_mult;

		public int texture_id;

		private DisplayBucket<TriangleParticle> tri_pool;
		private List<TriangleParticle> active_tris;

		//GL Arrays & Buffers
		private float[] coords;
		private float[] colours;
		
		public ParticleTriangleContainer() : base()
		{
		}
		
		public void Init()
		{
			Shader = ShaderDefinitions.ID_TRI;

			tri_pool = new DisplayBucket<TriangleParticle>(MAX_TRIS);
			active_tris = new List<TriangleParticle>(MAX_TRIS);

			// Each triangle takes 6 position floats (3 vertices of x,y), 6 texture-coordinate
			// floats and 12 colour floats (3 sets of rgba).
			positions = new float[MAX_TRIS*6];
			coords = new float[MAX_TRIS*6];
			colours = new float[MAX_TRIS*12];
		}
		
		public int Triangle_Count { get { return active_tris.Count; } }
		
		/// <summary>
		/// Requiring at least one live triangle lets the shader skip an empty container.
		/// </summary>
		public override bool Can_Render()
		{
			return base.Can_Render () && active_tris.Count > 0;
		}
		
		public void Shatter_Box(float px, float py, float width, float height, int frame)
		{
			//should roughly make up original height & width
			float break_x = JMath.Random(px-(width*0.1f), px+(width*0.1f));
			float break_y = JMath.Random(py-(height*0.1f), py+(height*0.1f));
			
			// The box spans width by height around (px,py), and the break point lies within 10% of
			// each dimension of that centre; for example, px 100 and width 50 give min_x 75, max_x
			// 125 and a break_x between 95 and 105.
			float min_x = px-(width*0.5f);
			float max_x = px+(width*0.5f);
			float min_y = py-(height*0.5f);
			float max_y = py+(height*0.5f);

			// The perimeter starts at the (min_x,min_y) corner. Each of the four edges then adds
			// two random points and its end corner, giving 13 points that close back at the start,
			// so the loop below makes 12 triangles fanned around the break point.
			List<Vector2> points = new List<Vector2>();
			points.Add(new Vector2(min_x, min_y));

			//create points
			Create_Points(2, min_x, min_y, max_x, min_y, ref points);
			Create_Points(2, max_x, min_y, max_x, max_y, ref points);
			Create_Points(2, max_x, max_y, min_x, max_y, ref points);
			Create_Points(2, min_x, max_y, min_x, min_y, ref points);

			TextureInfo frame_info = TextureManager.Instance.Get_Texture_Info(texture_id);
			// frame must be a valid index into the texture's frame list.
			FrameUV uv = frame_info.frames[frame];

			for(int i=1; i<points.Count; i++)
			{
				// When the pool runs dry, the remaining edge segments are skipped, so a shatter
				// can yield fewer than 12 triangles.
				if(tri_pool.Count > 0)
				{
					TriangleParticle tri = tri_pool.Get();
				
					tri.p0.x = break_x;
					tri.p0.y = break_y;
				
					tri.p1.x = points[i-1].X;
					tri.p1.y = points[i-1].Y;
				
					tri.p2.x = points[i].X;
					tri.p2.y = points[i].Y;

					//work out average tri/poly centre
					float avg_x = (tri.p0.x + tri.p1.x + tri.p2.x)/3.0f;
					float avg_y = (tri.p0.y + tri.p1.y + tri.p2.y)/3.0f;

					//get dist between tri and centre
					float dist_x = (avg_x - break_x);
					float dist_y = (avg_y - break_y);

					// The base velocity is the offset from the break point to the triangle's
					// centroid, scaled by a random factor between shatter_throw_min and
					// shatter_throw_max, so pieces farther out fly faster.
					dist_x = JMath.Random(dist_x*shatter_throw_min, dist_x*shatter_throw_max);
					dist_y = JMath.Random(dist_y*shatter_throw_min, dist_y*shatter_throw_max);

					// The break-point corner uses that base times shatter_centre_throw_mult, while
					// the edge corners use it directly. Each corner also gets a random offset of
					// up to plus or minus shatter_throw_point_variance, so the corners drift apart
					// and the shard deforms.
					tri.p0.vel_x = JMath.Random(dist_x*shatter_centre_throw_mult - shatter_throw_point_variance, dist_x*shatter_centre_throw_mult + shatter_throw_point_variance);
					tri.p0.vel_y = JMath.Random(dist_y*shatter_centre_throw_mult - shatter_throw_point_variance, dist_y*shatter_centre_throw_mult + shatter_throw_point_variance);
				
					tri.p1.vel_x = JMath.Random(dist_x-shatter_throw_point_variance, dist_x+shatter_throw_point_variance);
					tri.p1.vel_y = JMath.Random(dist_y-shatter_throw_point_variance, dist_y+shatter_throw_point_variance);
				
					tri.p2.vel_x = JMath.Random(dist_x-shatter_throw_point_variance, dist_x+shatter_throw_point_variance);
					tri.p2.vel_y = JMath.Random(dist_y-shatter_throw_point_variance, dist_y+shatter_throw_point_variance);

					tri.p0.damping = shatter_throw_damp;
					tri.p1.damping = shatter_throw_damp;
					tri.p2.damping = shatter_throw_damp;

					// Each corner's position inside the box is mapped onto the frame's u0 to u1
					// and v0 to v1, so at their starting positions the shards together show the
					// whole frame.
					tri.coordinates[0] = JMath.Map(tri.p0.x, min_x, max_x, uv.u0, uv.u1);
					tri.coordinates[1] = JMath.Map(tri.p0.y, min_y, max_y, uv.v0, uv.v1);
					tri.coordinates[2] = JMath.Map(tri.p1.x, min_x, max_x, uv.u0, uv.u1);
					tri.coordinates[3] = JMath.Map(tri.p1.y, min_y, max_y, uv.v0, uv.v1);
					tri.coordinates[4] = JMath.Map(tri.p2.x, min_x, max_x, uv.u0, uv.u1);
					tri.coordinates[5] = JMath.Map(tri.p2.y, min_y, max_y, uv.v0, uv.v1);

					tri.life = shatter_life;
					// Life copies the lifetime to the three corner points.
					tri.Life();

					active_tris.Add(tri);
				}
			}
		}
		
		public void Update()
		{
			// Walking backwards keeps the indices valid while RemoveAt shifts later items down.
			for(int i=active_tris.Count-1; i>=0; i--)
			{
				active_tris[i].Update();
				
				if(active_tris[i].die)
				{
					tri_pool.Pool(active_tris[i]);
					active_tris.RemoveAt(i);
				}
			}
		}

		public void Remove_Particles()
		{
			// Every live triangle goes back to the pool before the list is cleared.
			for(int i=active_tris.Count-1; i>=0; i--)
			{
				tri_pool.Pool(active_tris[i]);
			}

			active_tris.Clear();
		}

		/// <summary>
		/// Appends count points along the segment from (sx,sy) to (ex,ey) in increasing order, then
		/// the end point. The start point is not added, since the previous edge already supplied
		/// it. Example: draws of 0.7 and 0.2 sort to 0.2 and 0.7, which give points 20% and 70% of
		/// the way along the edge.
		/// </summary>
		private void Create_Points(int count, float sx, float sy, float ex, float ey, ref List<Vector2> out_list)
		{
			float[] dist = new float[count];

			for(int i=0; i<count; i++)
			{
				dist[i] = JMath.Random();
			}

			// Sorting keeps the points in edge order, so consecutive perimeter points never step
			// backwards and the fanned triangles don't overlap.
			Array.Sort(dist);

			for(int i=0; i<count; i++)
			{
				out_list.Add(new Vector2(JMath.Map(dist[i], 0, 1, sx, ex), JMath.Map(dist[i], 0, 1, sy, ey)));
			}

			out_list.Add(new Vector2(ex, ey));
		}
		
		protected override void CreateBuffer()
		{
			// Three vertices per triangle, each with a Float2 position, Float2 texcoord and Float4
			// colour, matching the shader's attribute bindings 0, 1 and 2.
			vertices = new VertexBuffer(MAX_TRIS*3, 
			                            VertexFormat.Float2,
										VertexFormat.Float2,
										VertexFormat.Float4);
		}
		
		public override void PopulateBuffer()
		{
			for(int i=0; i<active_tris.Count; i++)
			{
				TriangleParticle tri = active_tris[i];
				
				// Example: triangle 2 writes its positions and coords from index 12 and its
				// colours from index 24.
				int p = (i*6);
				int c = (i*12);

				
				positions[p+0] = tri.p0.x;
				positions[p+1] = tri.p0.y;
				positions[p+2] = tri.p1.x;
				positions[p+3] = tri.p1.y;
				positions[p+4] = tri.p2.x;
				positions[p+5] = tri.p2.y;
				
				Array.Copy(tri.coordinates,0,coords,p,6);
				// The same rgba goes to all three vertices, so each shard has a single flat colour
				// and alpha.
				Array.Copy(tri.colour,0,colours,c,4);
				Array.Copy(tri.colour,0,colours,c+4,4);
				Array.Copy(tri.colour,0,colours,c+8,4);
			}
			
			// Only active_tris.Count*3 vertices are uploaded, which matches the Triangle_Count*3
			// that the shader draws.
			vertices.SetVertices(0,positions,0,0,active_tris.Count*3);
			vertices.SetVertices(1,coords,0,0,active_tris.Count*3);
			vertices.SetVertices(2,colours,0,0,active_tris.Count*3);
		}
	}
}
