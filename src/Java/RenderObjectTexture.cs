/*
 * Turns a source rectangle of a texture into a four-vertex textured quad. Either constructor goes
 * through init, which stores the corner positions scaled to the viewport and the matching UVs.
 * draw then sends each vertex to immediate-mode GL in white.
 */
using UnityEngine;

namespace Java {
	internal class RenderObjectTexture:RenderObject {

		private Vector3[] vertex;
		private Vector2[] uv;
		private UnityEngine.Texture tex;

		/**new*/
		public RenderObjectTexture(UnityEngine.Texture texture, float posX, float posY, float width, float height) {
			// Uses the whole texture as the source rectangle.
			float sw = texture.width;
			float sh = texture.height;
			init( texture, posX, posY, width, height, 0.0f, 0.0f, sw, sh );
		}

		/**only draw */
		public RenderObjectTexture(UnityEngine.Texture texture, float posX, float posY, float width, float height, float sx, float sy, float sw, float sh) {
			init(texture, posX, posY, width, height, sx, sy, sw, sh);
		}

		/**get texture */
		public UnityEngine.Texture getTexture() {
			return tex;
		}

		/**do the init with two kind of contructor's */
		private void init(UnityEngine.Texture texture, float posX, float posY, float width, float height, float sx, float sy, float sw, float sh) {
			tex = texture;

			// Corners run (x,y), (x+w,y), (x+w,y+h), (x,y+h), and each is paired with the UV at
			// the same index.
			vertex = new Vector3[4];
			uv = new Vector2[4];

			vertex[0].x = posX;
			vertex[0].y = posY;
			vertex[0].z = 0;
			vertex[1].x = posX+width;
			vertex[1].y = posY;
			vertex[1].z = 0;
			vertex[2].x = posX+width;
			vertex[2].y = posY+height;
			vertex[2].z = 0;
			vertex[3].x = posX;
			vertex[3].y = posY+height;
			vertex[3].z = 0;

			// The source rectangle is in pixels; dividing by the texture size gives UVs from 0 to
			// 1.
			float xx = 1.0f / texture.width;
			float yy = 1.0f / texture.height;
			uv[0].x = sx*xx;
			uv[0].y = sy*yy;
			uv[1].x = (sx+sw)*xx;
			uv[1].y = sy*yy;
			uv[2].x = (sx+sw)*xx;
			uv[2].y = (sy+sh)*yy;
			uv[3].x = sx*xx;
			uv[3].y = (sy+sh)*yy;

			for(int i = 0; i < 4; i++) {
				// Scaled after the UVs are set, so only positions follow the viewport scale.
				vertex[i].x *= ViewPort.scaleSizePar();
				vertex[i].y *= ViewPort.scaleSizePar();

				// Flipping v makes sy count pixel rows from the texture's top, since Unity UV 0 is
				// the bottom row: on a 256-high texture, sy 0 and sh 64 give v 1.0 and 0.75.
				uv[i].y = 1.0f - uv[i].y;
			}
		}

		/** render the object */
		override public void draw() {

			// Each vertex is white so the texture shows unchanged; like any GL vertex call, this
			// must run inside GL.Begin and GL.End.
			for(int i = 0; i < 4; i++) {
				GL.Color(Color.white);
				GL.TexCoord(uv[i]);
				GL.Vertex(vertex[i]);
			}
		}
	}
}
