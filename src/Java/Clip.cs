/*
 * Trims textured screen quads so they stay inside a clipping rectangle, and moves their texture
 * coordinates so the visible part of the image is cut rather than stretched. ClipPrimitive works
 * on an axis-aligned quad: it edits copies side by side, then writes them back. The eight-corner
 * ClipRect clamps each corner with range and shifts its UV at one texel per clipped unit. It then
 * calls UV_Rest, which pulls any UV still outside 0..1 back into range and moves the vertex to
 * match. The array ClipRect only reorders entries for that overload, while the vertex-only
 * ClipRect clamps positions and leaves UVs alone.
 */
using UnityEngine;
// MIDPの 表示領域からはみ出しているものを、切り取る。
namespace Java{
	internal class Clip{

		public Clip (){
			
		}
		// 長方形の頂点を、指定の矩形に収まるように切り取る
		public static void ClipPrimitive(Rect clipRect,Vector2 texSize,ref Vector2[] uv,ref Vector3[] v){
			
			// Only a quad ordered top-left, top-right, bottom-right, bottom-left, with horizontal
			// and vertical edges, passes; any other shape returns with uv and v unchanged.
			if(v[0].y != v[1].y || v[0].x != v[3].x || v[3].y != v[2].y || v[1].x != v[2].x ){ return; }
			
			// Size of one texel in UV units, used to turn a clipped screen distance into a UV
			// shift.
			float uv_m_x = 1.0f / texSize.x;
			float uv_m_y = 1.0f / texSize.y;

			// Edits go to copies, and every side test below reads the original v and uv, so
			// clipping one side never changes what another side measures.
			Vector2[] uv2 = new Vector2[4];
			Vector3[] v2 = new Vector3[4];

			for(int i=0; i<4; i++){
				uv2[i] = uv[i]; v2[i] = v[i];
			}
			// Measured once from the unclipped quad, so all four sides use the same texel scale.
			float tmpW = v2[1].x - v2[0].x; //テクスチャの横幅
			float tmpH = v2[3].y - v2[0].y;	//テクスチャの縦幅
			float targetW;	//テクスチャのクリッピングされた横幅
			if(v[0].x < clipRect.x){//テクスチャクリッピング領域の左側 //	表示領域の左端に出ている時
				float dx = clipRect.x - v[0].x;	//切り取らないといけない量
				v2[0].x +=  dx;//頂点移動
				v2[3].x +=  dx;
				if( uv[0].x == uv[3].x ){	//uv.y -------
					// targetW becomes screen units per texel. Example: width 100 and uv.x from 0
					// to 0.5 on a 100-texel texture spans 50 texels, so targetW is 2; a 20-unit
					// clip then moves uv.x by 20 × 0.01 / 2 = 0.1.
					targetW = (uv[1].x - uv[0].x) * texSize.x;
					if(targetW != 0){
						targetW = tmpW / targetW;
						// The absolute value is taken so a mirrored texture with a negative UV
						// span gets the same scale; the branch below picks the direction.
						if(targetW < 0){
							targetW *= -1;
						}
					}else{
						// A zero UV span would divide by zero, so a 1:1 scale is used instead.
						targetW = 1;
					}
					//	uv[0].x |　uv[3].x
					if(uv[0].x < uv[1].x){//左側
						uv2[0].x += dx * uv_m_x / targetW;//uv座標の移動
						uv2[3].x += dx * uv_m_x / targetW;
					}else{//右側
						uv2[0].x -= dx * uv_m_x / targetW;
						uv2[3].x -= dx * uv_m_x / targetW;
					}
				}else{	//uv.y |
					//	uv[0].y |      uv[1].y
					targetW = (uv[1].y - uv[0].y) * texSize.y;
					// In this branch the texture is rotated: v, not u, changes across the quad, so
					// the scale comes from the v span and the shift is applied to y.
					if(targetW != 0){
						targetW = tmpW / targetW;
						if(targetW < 0){
							targetW *= -1;
						}
					}else{
						targetW = 1;
					}
					if(uv[0].y < uv[1].y){//上側
						uv2[0].y += dx * uv_m_y / targetW;
						uv2[3].y += dx * uv_m_y / targetW;
					}else{//下側
						uv2[0].y -= dx * uv_m_y / targetW;
						uv2[3].y -= dx * uv_m_y / targetW;
					}
				}
			}
			
			
			// Top side uses the same method with dy, moving vertices 0 and 1 and taking the scale
			// from the quad height.
			if(v[0].y < clipRect.y){//テクスチャクリッピング領域の上側 //表示されている領域の上端にある表示の場合
				float dy = clipRect.y - v[0].y;	//クリッピングしたい領域
				v2[0].y +=  dy;
				v2[1].y +=  dy;
				if( uv[0].y == uv[1].y ){
					targetW = (uv[3].y - uv[0].y) * texSize.y;	//テクスチャの移動量
					if(targetW != 0){
						targetW = tmpH / targetW;	//クリッピングで動く割合
						if(targetW < 0){
							targetW *= -1;
						}
					}else{
						targetW = 1;
					}
					if(uv[0].y < uv[3].y){//上側
						uv2[0].y += dy * uv_m_y / targetW;
						uv2[1].y += dy * uv_m_y / targetW;
					}else{//下側
						uv2[0].y -= dy * uv_m_y / targetW;
						uv2[1].y -= dy * uv_m_y / targetW;
					}
				}else{
					targetW = (uv[3].x - uv[0].x) * texSize.x;
					if(targetW != 0){
						targetW = tmpH / targetW;
						if(targetW < 0){
							targetW *= -1;
						}
					}else{
						targetW = 1;
					}
					if(uv[0].x < uv[2].x){//左側
						uv2[0].x += dy * uv_m_x / targetW;
						uv2[1].x += dy * uv_m_x / targetW;
					}else{//右側
						uv2[0].x -= dy * uv_m_x / targetW;
						uv2[1].x -= dy * uv_m_x / targetW;
					}
				}
			}
			
			
			// The right and bottom sides measure how far vertex 1 or 2 passes the far edge, then
			// pull the two vertices on that side back by that amount.
			if(v[1].x > clipRect.x + clipRect.width){//テクスチャクリッピング領域の右側 //-------|out
				float dx = v[1].x - (clipRect.x + clipRect.width);
				v2[1].x -=  dx;
				v2[2].x -=  dx;
				if( uv[1].x == uv[2].x ){
					targetW = (uv[1].x - uv[0].x) * texSize.x;
					if(targetW != 0){
						targetW = tmpW / targetW;
						if(targetW < 0){
							targetW *= -1;
						}
					}else{
						targetW = 1;
					}
					if(uv[1].x < uv[0].x){//左側
						uv2[1].x += dx * uv_m_x / targetW;
						uv2[2].x += dx * uv_m_x / targetW;
					}else{//右側
						uv2[1].x -= dx * uv_m_x / targetW;
						uv2[2].x -= dx * uv_m_x / targetW;
					}
					}else{
					targetW = (uv[1].y - uv[0].y) * texSize.y;
					if(targetW != 0){
						targetW = tmpW / targetW;
						if(targetW < 0){
							targetW *= -1;
						}
					
					}else{
						targetW = 1;
					}
					if(uv[1].y < uv[0].y){//上側
						uv2[1].y += dx * uv_m_y / targetW;
						uv2[2].y += dx * uv_m_y / targetW;
					}else{//下側
						uv2[1].y -= dx * uv_m_y / targetW;
						uv2[2].y -= dx * uv_m_y / targetW;
					}
				}
			}
			if(v[2].y > clipRect.y + clipRect.height){//テクスチャクリッピング領域の下側 //|移動
				float dy = v[2].y - (clipRect.y + clipRect.height);
				v2[2].y -=  dy;
				v2[3].y -=  dy;
				if( uv[2].y == uv[3].y ){
					targetW = (uv[2].y - uv[0].y) * texSize.y;
					if(targetW != 0){
						targetW = tmpH / targetW;
						if(targetW < 0){
							targetW *= -1;
						}
					}else{
						targetW = 1;
					}
					if(uv[3].y < uv[0].y){//上側
						uv2[3].y += dy * uv_m_y / targetW;
						uv2[2].y += dy * uv_m_y / targetW;
					}else{//下側
						uv2[3].y -= dy * uv_m_y / targetW;
						uv2[2].y -= dy * uv_m_y / targetW;
					}
				}else{
					targetW = (uv[2].x - uv[0].x) * texSize.x;
					if(targetW != 0){
						targetW = tmpH / targetW;
						if(targetW < 0){
							targetW *= -1;
						}
					}else{
						targetW = 1;
					}
					if(uv[2].x < uv[0].x){//左側
						uv2[2].x += dy * uv_m_x / targetW;
						uv2[3].x += dy * uv_m_x / targetW;
					}else{//右側
						uv2[2].x -= dy * uv_m_x / targetW;
						uv2[3].x -= dy * uv_m_x / targetW;
					}
				}
			}
			
			// Results are written back only after all four sides are done.
			for(int i=0; i<4; i++){
				uv[i] = uv2[i]; v[i] = v2[i];
			}
		}
		// 板ポリの四隅の座標を指定の矩形に収まるように切り取る
		public static void ClipRect(Rect clipRect,Vector2 texSize,ref Vector2[] uv,ref Vector3[] vertex){
			// Entries 0, 3, 1, 2 are passed as top-left, top-right, bottom-left, bottom-right;
			// arrays of any other length are left unchanged.
			if( vertex.Length == 4 && uv.Length == 4){
				ClipRect(clipRect,texSize,ref vertex[0],ref vertex[3],ref vertex[1],ref vertex[2],ref uv[0],ref uv[3],ref uv[1],ref uv[2]);
			}
		}
		
		public static void ClipRect(Rect clipRect,ref Vector3[] vertex){
			// Clamps each vertex into the rectangle without touching UVs, so the image is squashed
			// rather than cut; z is kept.
			for(int i=0; i<vertex.Length; i++){
				if( clipRect.x > vertex[i].x ){
					vertex[i].x = clipRect.x;
				}
				if( clipRect.x+clipRect.width < vertex[i].x ){
					vertex[i].x = clipRect.x+clipRect.width;
				}
				if( clipRect.y > vertex[i].y ){
					vertex[i].y = clipRect.y;
				}
				if( clipRect.y+clipRect.height < vertex[i].y ){
					vertex[i].y = clipRect.y+clipRect.height;
				}
			}
		}
		
		
		public static void ClipRect(Rect clipRect,Vector2 texSize,ref Vector3 top_left_pos,ref Vector3 top_right_pos,ref Vector3 bottom_left_pos,ref Vector3 bottom_right_pos,ref Vector2 top_left_uv,ref Vector2 top_right_uv,ref Vector2 bottom_left_uv,ref Vector2 bottom_right_uv){
			// Each corner is clamped and its UV moved by the clamped distance at one texel per
			// unit: on a 200-wide texture, a corner at x 5 clipped to 10 gets sub 5, and u rises
			// by 0.025.
			float sub = 0;
			range(ref top_left_pos.x, clipRect.x ,clipRect.x+clipRect.width, ref sub);
			top_left_uv.x += sub*(1/texSize.x);
			range(ref bottom_left_pos.x, clipRect.x ,clipRect.x+clipRect.width, ref sub);
			bottom_left_uv.x += sub*(1/texSize.x);
			range(ref top_right_pos.x, clipRect.x ,clipRect.x+clipRect.width, ref sub);
			top_right_uv.x += sub*(1/texSize.x);
			range(ref bottom_right_pos.x, clipRect.x ,clipRect.x+clipRect.width, ref sub);
			bottom_right_uv.x += sub*(1/texSize.x);
			
			// For y, the UV moves opposite to the vertex: a corner pushed down by sub has its v
			// lowered by sub/texSize.y.
			range(ref top_left_pos.y, clipRect.y ,clipRect.y+clipRect.height, ref sub);
			top_left_uv.y -= sub*(1/texSize.y);
			range(ref bottom_left_pos.y, clipRect.y ,clipRect.y+clipRect.height, ref sub);
			bottom_left_uv.y -= sub*(1/texSize.y);
			range(ref top_right_pos.y, clipRect.y ,clipRect.y+clipRect.height, ref sub);
			top_right_uv.y -= sub*(1/texSize.y);
			range(ref bottom_right_pos.y, clipRect.y ,clipRect.y+clipRect.height, ref sub);
			bottom_right_uv.y -= sub*(1/texSize.y);
			
			// The arrays are built in matching order, so UV_Rest pairs each UV with its own
			// vertex; the results are copied back through the refs.
			Vector3[] vertex = new Vector3[]{top_left_pos,top_right_pos,bottom_left_pos,bottom_right_pos};
			Vector2[] uv = new Vector2[]{top_left_uv,top_right_uv,bottom_left_uv,bottom_right_uv};
			UV_Rest(texSize,ref uv,ref vertex);
			top_left_uv = uv[0];top_right_uv = uv[1];bottom_left_uv = uv[2];bottom_right_uv = uv[3];
			top_left_pos = vertex[0];top_right_pos = vertex[1];bottom_left_pos = vertex[2];bottom_right_pos = vertex[3];

		}

		//値を範囲内に収める
		public static void range(ref float val, float min, float max,ref float sub){
			// sub records how far val moved: positive when raised to min, negative when lowered to
			// max, and 0 when already in range. If min is above max, the value ends at max.
			sub = 0;
			if(val < min){
				sub = min - val;
				val = min;
			}
			if(val > max){
				sub = max - val;
				val = max;
			}
		}
		public static void range(ref float val, float min, float max){
			// Same clamp, with the moved distance thrown away.
			float sub=0;
			range(ref val, min, max,ref sub);
		}
		//uvが範囲外になったら、頂点も動かす
		public static void UV_Rest(Vector2 texSize,ref Vector2[] uv,ref Vector3[] vertex){
			// uv and vertex are paired by index, so vertex needs at least as many entries as uv.
			for(int i=0; i<uv.Length; i++){
				// A u below 0 or above 1 is set to that bound, and the vertex x moves by the
				// change times 1/texSize.x; y works the same way but moves the vertex in the
				// opposite direction.
				if(uv[i].x < 0){
					float sub = 0 - uv[i].x;	//移動量
					vertex[i].x += sub*(1/texSize.x);
					uv[i].x = 0;
				}else if(uv[i].x > 1){
					float sub = 1 - uv[i].x;
					vertex[i].x += sub*(1/texSize.x);
					uv[i].x = 1;
				}
				if(uv[i].y < 0){
					float sub = 0 - uv[i].y;	//移動量
					vertex[i].y -= sub*(1/texSize.y);
					uv[i].y = 0;
				}else if(uv[i].y > 1){
					float sub = 1 - uv[i].y;
					vertex[i].y -= sub*(1/texSize.y);
					uv[i].y = 1;
				}
			}
		}
	}
	
}
