/*
 * Turns mouse, touch and keyboard input into one touch status and a key bit mask each frame,
 * hit-tests that status against the on-screen pad, the number pad, the settings buttons and
 * caller-registered touch areas, and draws the pad, a star trail and letterbox bars. Nearly all
 * state is static: Update runs update(), which fills m_status[0] and the key masks before keyProc
 * and TouchAreaProc read them, and game code then polls getKeypadState, CheckTouchArea, GetFlick
 * and GetDrag. Start must run first because it allocates m_status, TouchAreaPos and the render
 * queues that every other path dereferences. Settings live in PlayerPrefs through UserConfig and
 * are mirrored into ConfigDialog.ConfigStatus, while pausing releases the pad textures and
 * resuming reloads them.
 */
using UnityEngine;
using System;
using System.Collections;
using Java;
using System.Collections.Generic;
using System.Threading;
using Texture = UnityEngine.Texture;
using Thread = System.Threading.Thread;

namespace KeyPad
{
	/// <summary>
	/// One scene instance drives the Unity callbacks, but the fields and most methods are static,
	/// so any code can query input state without holding a reference to this component.
	/// </summary>
	public class KeyPad:MonoBehaviour
		{
		
		/// <summary>
		/// Groups the PlayerPrefs key names with the routines that read and write them, and keeps
		/// the settings dialog's button states in step with the stored values.
		/// </summary>
		public class UserConfig{
			public const string ViewPortMode = "ORIENTATION";
			public const string ImageType 	 = "IMAGE_TYPE";
			public const string SelectMode 	 = "SELECT_MODE";
			public const string FrameLate 	 = "FRAME_RATE";
			public UserConfig(){
				
			}
			
			/// <summary>
			/// Sets wide orientation before anything else, then reads the stored settings and marks
			/// the matching dialog buttons with state 3, which drawConfigImage treats as "on".
			/// </summary>
			public static void Load(){
				ViewPort.setOrientation(ViewPort.Mode.WIDE);
				//設定データの読み込み
				m_imageType 	= (KeyPad.ImageType)PlayerPrefs.GetInt (UserConfig.ImageType);
				m_selectMode	= (SELECT_MODE)PlayerPrefs.GetInt (SelectMode);
				// With no stored value the default is FPStable[1], which is 15 frames per second.
				m_frameRate		= (int)PlayerPrefs.GetInt (FrameLate,ConfigDialog.FPStable[1]);
			
				Application.targetFrameRate  = m_frameRate;
				
				// Every button is reset to 0 first, so each group below ends with exactly one
				// button at 3.
				for(int i=0;i<ConfigDialog.ConfigStatus.Length;i++){
					ConfigDialog.ConfigStatus[i] = 0;
				}
			
				//反映
				if(m_imageType==KeyPad.ImageType.NORMAL){
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.IMAGE_NONE] = 3;
				}else{
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.IMAGE_HANA] = 3;
				}
				if(m_selectMode == SELECT_MODE.BUTTON){
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.BOTAN] = 3;
				}else{
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.GAMEN] = 3;
				}
				// A stored rate that is not one of the first three table entries selects KOUSOKU.
				// For example, 20 selects HAYA, while 60, or any value such as 30, falls through
				// to KOUSOKU.
				if(m_frameRate == ConfigDialog.FPStable[0]){
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.OSOI] = 3;
				}else if(m_frameRate == ConfigDialog.FPStable[1]){
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.HUTU] = 3;
				}else if(m_frameRate == ConfigDialog.FPStable[2]){
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.HAYA] = 3;
				}else{
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.KOUSOKU] = 3;
				}
				// The orientation button reflects whatever ViewPort reports after the wide setting
				// made at the top of Load.
				if( Java.ViewPort.getOrientation() == Java.ViewPort.Mode.TOLL){
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.TATE]=3;
				}else{
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.YOKO]=3;
				}
			}
			
			/// <summary>
			/// Writes all four keys. The orientation is stored as its enum integer, and Load does
			/// not read it back.
			/// </summary>
			public static void Save(){
				//設定データの保存
				PlayerPrefs.SetInt(ViewPortMode,(int)Java.ViewPort.getOrientation());
				PlayerPrefs.SetInt(UserConfig.ImageType,(int)m_imageType);
				PlayerPrefs.SetInt(SelectMode,(int)m_selectMode);
				PlayerPrefs.SetInt(FrameLate,m_frameRate);
			}
		}
		
			/// <summary>
			/// Holds one pointer's phase and position. TOUCH_DOWN lasts one frame, PRESS covers the
			/// frames the pointer is held, and TOUCH_UP lasts one frame on release.
			/// </summary>
			public class Status {
			public enum Type {
			NONE		= 0,
			TOUCH_DOWN 	= 1,
			TOUCH_UP 	= 2,
			PRESS 		= 3,
			};
			public Type m_type;
			public Vector2 pos;

			public Status() {
				init();
			}

			public void init() {
				m_type = Type.NONE;
				pos = Vector2.zero;
			}
		};

		/// <summary>
		/// Five slots are allocated, but the input code only ever writes slot 0, so only one
		/// pointer is tracked at a time.
		/// </summary>
		private const int TOUCH_MAX = 5;
		private const float MOVE_SPEED = 60.0f;

		/// <summary>
		/// State for the star-jitter random generator. Start seeds it with fixed values, so the
		/// jitter sequence is the same on every launch.
		/// </summary>
		private static long srnd_x;
		private static long srnd_y;
		private static long srnd_z;
		private static long srnd_w;
		/// <summary>
		/// Pool of 16 star sprites. A life of 0 marks a free slot, and each drawn frame counts the
		/// life down by one.
		/// </summary>
		private static Vector2[] StarsPos = new Vector2[16];
		private static int[] StarsLife = new int[16];
		/// <summary>
		/// Raw pointer position from the previous frame, used to tell a pointer held still (within
		/// 24 pixels) from one that is moving.
		/// </summary>
		private static Vector2 bakTouchPos;
		/// <summary>
		/// Countdown in frames. It is reset to 60 on release or when the effect is toggled, and
		/// only when it reaches 0 does a still pointer start scattering stars.
		/// </summary>
		private static int StarsTapWait;
		/// <summary>
		/// A xorshift step on four 64-bit state words. The result is masked to the low 31 bits, so
		/// it is never negative and callers can use % directly to get ranges starting at 0.
		/// </summary>
		static int srnd () {
			long t;
			t = (srnd_x ^ (srnd_x << 11));
			srnd_x = srnd_y;
			srnd_y = srnd_z;
			srnd_z = srnd_w;
			srnd_w = (srnd_w ^ (srnd_w >> 19)) ^ (t ^ (t >> 8));
			return (int)(srnd_w & 0x7FFFFFFF);
		}
		
		public enum ImageType{
			NORMAL=0,
			CUTE,
			MAX,
		}

		/// <summary>
		/// 0 hides the pad, and 1 draws the cursor pad and select button and makes them
		/// hit-testable. With 2, keyProc treats the whole view rectangle as a single key.
		/// </summary>
		private static int bKeypadDisp;
		private static bool bTouchEffectDisp;
		/// <summary>
		/// While this is nonzero, OnRenderObject skips drawing both the pad and the stars.
		/// </summary>
		private static byte back_draw_cnt;
		public static SystemButtonMode backKeyMode;
		public static SystemButtonMode menuKeyMode;
		/// <summary>
		/// One queue of render objects per KeyPadLayer value. The drawing helpers enqueue into it,
		/// so it must exist before any of them runs.
		/// </summary>
		private static Queue[] m_objctList;
		private static Material m_primitiveColor;
		private static Material m_fontColor;
		private static Material m_texMat;
		private static Material m_texMatAdd;
		private static Texture m_koukokuTex;
		private static Texture m_seihinTex;
		private static UnityEngine.Font m_font;
		private static ImageType m_imageType;

		static Texture m_KeypadOff_Tex = null;
		static Texture m_KeypadUp_Tex = null;
		static Texture m_KeypadDown_Tex = null;
		static Texture m_KeypadRight_Tex = null;
		static Texture m_KeypadLeft_Tex = null;
		
		static Texture m_ButtonOff_Tex = null;
		static Texture m_ButtonOn_Tex = null;
		
		static Texture m_Star_Tex = null;
		/// <summary>
		/// Built by ConfigDialog.draw only when null, drawn once by OnRenderObject and then set
		/// back to null, so each frame's pad reflects the key state of the previous
		/// ConfigDialog.draw call.
		/// </summary>
		static RenderObjectTexture m_Keypad = null;
		static RenderObjectTexture m_Button = null;
		static RenderObjectTexture m_Star = null;
	
		static float m_KeypadAlpha = 1.0f;
	
		public static void SetBackDrawCnt(byte cnt){
			back_draw_cnt = cnt;
		}
		/// <summary>
		/// Alpha applied to the pad and select button through m_texMat's colour. It is reset to 1
		/// in Start.
		/// </summary>
		public static void SetKeypadAlpha(float alpha){
			m_KeypadAlpha = alpha;
		}
		/// <summary>
		/// When the mode actually changes, slot 0 gets a synthetic TOUCH_UP at (-1,-1) and input is
		/// ignored for a while. With m_InputWait at 3, update counts down 3→2→1→0, so three frames
		/// are skipped and a touch in progress cannot press something in the new layout.
		/// </summary>
		public static void SetKeypadDisp(int disp_sw){
			if(KeyPad.bKeypadDisp!=disp_sw){
				m_status[0].m_type = Status.Type.TOUCH_UP;
				m_status[0].pos.x = -1.0f;
				m_status[0].pos.y = -1.0f;
				m_InputWait = 3;
			}
			KeyPad.bKeypadDisp = disp_sw;
		}

		public static int GetKeypadDisp(){
			return	KeyPad.bKeypadDisp;
		}
		
		/// <summary>
		/// Acts only on a real change. All stars are cleared and the 60-frame tap wait restarts, so
		/// no stale sparkles appear when the effect comes back on.
		/// </summary>
		public static void SetTouchEffectDisp(bool disp_sw){
			if(bTouchEffectDisp!=disp_sw){
				for(int i=0;i<16;i++){
					StarsPos[i].x = -1.0f;
					StarsPos[i].y = -1.0f;
					StarsLife[i] = 0;
				}
				KeyPad.bTouchEffectDisp = disp_sw;
				StarsTapWait = 60;
			}
		}
		
		/// <summary>
		/// Number of update frames that skip mouse or touch reading. update counts values 1 to 9
		/// down by one per frame and resets 10 or more straight to 0.
		/// </summary>
		static int m_InputWait = 0;
		/// <summary>
		/// While true, CheckTouchArea and GetTouchAreaOfsPos report nothing. On a touch panel the
		/// next release, cancel or unknown phase turns it into a two-frame input wait. A mouse
		/// release clears it without a wait.
		/// </summary>
		static bool m_TouchUpWaitSw  = false;
		public static void SetTouchUpWait(){
			m_TouchUpWaitSw  = true;
		}

		/// <summary>
		/// Button 0 selects the back key, and any other value selects the menu key.
		/// </summary>
		public static void setSystemKeyMode(int button, SystemButtonMode buttonMode){
			if(button==0){
				backKeyMode = buttonMode;
			}else{
				menuKeyMode = buttonMode;
			}
		}

		/// <summary>
		/// True from a pause until the following resume, and also at startup.
		/// </summary>
		static bool suspendFlg = true;
		
		void OnApplicationPause (bool pause)
		{
			OnApplicationPauseSub(pause);
		}
		static int pauseFlg = 0;
		/// <summary>
		/// Instantiate gives private copies of the Resources assets, which ReleaseKeypadImage can
		/// then Destroy. A failed load or a non-texture asset leaves the field null, and
		/// ConfigDialog.draw checks for that.
		/// </summary>
		public static void SetKeypadImage (){
			m_KeypadOff_Tex = Instantiate(Resources.Load("Keypad/key_n")) as Texture;
			m_KeypadUp_Tex = Instantiate(Resources.Load("Keypad/key_u")) as Texture;
			m_KeypadDown_Tex = Instantiate(Resources.Load("Keypad/key_d")) as Texture;
			m_KeypadLeft_Tex = Instantiate(Resources.Load("Keypad/key_l")) as Texture;
			m_KeypadRight_Tex = Instantiate(Resources.Load("Keypad/key_r")) as Texture;
			
			m_ButtonOff_Tex = Instantiate(Resources.Load("Keypad/sousa_button")) as Texture;
			m_ButtonOn_Tex = Instantiate(Resources.Load("Keypad/sousa_button_push")) as Texture;
			
			m_Star_Tex = Instantiate(Resources.Load("Keypad/star_blu")) as Texture;
		}

		/// <summary>
		/// Each texture is destroyed and nulled before unused assets are unloaded. The nulls make
		/// ConfigDialog.draw skip building pad objects until SetKeypadImage runs again.
		/// </summary>
		public static void ReleaseKeypadImage(){
			Destroy(m_KeypadOff_Tex);
			m_KeypadOff_Tex = null;
			Resources.UnloadUnusedAssets();

			Destroy(m_KeypadUp_Tex);
			m_KeypadUp_Tex = null;
			Resources.UnloadUnusedAssets();
			
			Destroy(m_KeypadDown_Tex);
			m_KeypadDown_Tex = null;
			Resources.UnloadUnusedAssets();
			
			Destroy(m_KeypadLeft_Tex);
			m_KeypadLeft_Tex = null;
			Resources.UnloadUnusedAssets();
			
			Destroy(m_KeypadRight_Tex);
			m_KeypadRight_Tex = null;
			Resources.UnloadUnusedAssets();
			
			Destroy(m_ButtonOff_Tex);
			m_ButtonOff_Tex = null;
			Resources.UnloadUnusedAssets();
			
			Destroy(m_ButtonOn_Tex);
			m_ButtonOn_Tex = null;
			Resources.UnloadUnusedAssets();
			
			Destroy(m_Star_Tex);
			m_Star_Tex = null;
			Resources.UnloadUnusedAssets();
		}
		
		/// <summary>
		/// Blocks the main thread on purpose: 10 ms on every call, plus 100 ms on resume after a
		/// forced collection, or 100 ms before releasing on pause. Resume reloads the textures
		/// before clearing suspendFlg.
		/// </summary>
		public static void OnApplicationPauseSub (bool pause)
		{
			Thread.Sleep (10);
 			if (pause==false) {
				pauseFlg = 0;
				//起動時処理
				System.GC.Collect ();
				System.GC.WaitForPendingFinalizers ();
				Thread.Sleep (100);
			
				SetKeypadImage ();
				
				suspendFlg = false;

			} else {
				pauseFlg = 1;
				Thread.Sleep (100);

				suspendFlg = true;

				ReleaseKeypadImage();
			}
		}

		/// <summary>
		/// Order matters here. m_status and TouchAreaPos must exist before update or any touch-area
		/// call runs, and UserConfig.Load must come before ConfigDialog.GUIinit, because GUIinit
		/// copies m_imageType, m_frameRate and m_selectMode into its toggles.
		/// </summary>
		void Start ()
		{
			srnd_x = 123456789;
			srnd_y = 362436069;
			srnd_z = 521288629;
			srnd_w =  88675123;

			IApplication.iApplicationInit();
	
			// Allocating the status array is what lets update proceed, since update returns at
			// once while m_status is null.
			m_status = new Status[TOUCH_MAX];
			for (int i = 0; i < TOUCH_MAX; i++) {
				m_status [i] = new Status ();
			}
			
			bKeypadDisp = 0;
			bTouchEffectDisp = false;

			touch_disable = false;
			// 16 slots, one for each bit of the ushort masks touchAreaFlg, touchAreaActiveFlg and
			// touchAreaClearFlg.
			TouchAreaPos = new Rect[16];
			
			touchAreaFlg = 0;
			touchAreaActiveFlg = 0;
			touchAreaClearFlg = 0;

			backKeyMode = SystemButtonMode.END;
			// By default the back key is in END mode and the menu key in NONE mode.
			menuKeyMode = SystemButtonMode.NONE;

			tenkeyHeight = 0;
			m_mode = Mode.PAD;
	
			//GUIinit用・・
			UserConfig.Load();
			ConfigDialog.GUIinit(ConfigDialog.Langage.JAPANESE);

			//描画オブジェクトのキュー
			m_objctList = new Queue[(int)KeyPadLayer.MAX];
			for( int i=0; i<(int)KeyPadLayer.MAX; i++ ) {
				m_objctList[i] = new Queue();
			}
			
			SetKeypadImage ();
			
			m_KeypadAlpha = 1.0f;
			
			//タッチエンジン
			for(int i=0;i<16;i++){
				StarsPos[i].x = -1.0f;
				StarsPos[i].y = -1.0f;
				StarsLife[i] = 0;
			}
			
			// -1 means no touch-down is recorded, and it blocks flick and drag calculation in
			// update.
			TouchDownPos.x = -1;
			TouchDownPos.y = -1;
			StarsTapWait = 60;
			
			// m_texMat draws the pad with alpha, m_texMatAdd draws stars additively,
			// m_primitiveColor fills rectangles and the letterbox, and m_fontColor with m_font
			// renders text.
			m_texMat = new Material( Resources.Load("Shader/VertexLit") as Shader);
			m_texMatAdd = new Material( Resources.Load("Shader/Additive") as Shader);
			m_primitiveColor = new Material( Resources.Load("Shader/Text") as Shader );
			m_fontColor = new Material( Shader.Find( "GUI/Text Shader" ) );
			m_font = Resources.Load("Font/migu-2m-regular") as UnityEngine.Font;
		
			isDrag=false;
			DragCnt=0;
			back_draw_cnt=0;
			
			m_InputWait = 0;
			m_TouchUpWaitSw = false;
		}

		static int startWait=0;
		
		/// <summary>
		/// For the first 10 render calls the whole target is cleared to black. After that it draws
		/// the pad built by the previous ConfigDialog.draw, then the stars, then calls
		/// ConfigDialog.draw to queue the next frame's pad, and finally paints the letterbox bars.
		/// </summary>
		void OnRenderObject(){
			if(startWait < 10){
				GL.Clear(true, true, Color.black);
				startWait++;
			}
			Java.ViewPort.setKeyPadViewPort();
			
			// When the pad is hidden or suppressed, the prepared objects are dropped anyway, so a
			// stale pad cannot appear when it is shown again.
			if(bKeypadDisp==1 && back_draw_cnt==0){
				Color col = Color.white;
				col.a = m_KeypadAlpha;
				m_texMat.color = col;
				
				GL.PushMatrix();
				GL.LoadIdentity();
				if(m_Keypad!=null){
					m_texMat.mainTexture = m_Keypad.getTexture();
					m_texMat.SetPass (0);
					GL.Begin( GL.QUADS);
					m_Keypad.draw();
					GL.End();
					// Nulling after drawing makes ConfigDialog.draw rebuild the object with the
					// current direction texture.
					m_Keypad = null;
				}
				if(m_Button!=null){
					m_texMat.mainTexture = m_Button.getTexture();
					m_texMat.SetPass (0);
					GL.Begin( GL.QUADS);
					m_Button.draw();
					GL.End();
					m_Button = null;
				}
				GL.PopMatrix();
				m_texMat.color = Color.white;
			}else{
				m_Keypad = null;
				m_Button = null;
			}

			// The tap wait and srnd are shared with the input code, so star size and scatter draw
			// from one random sequence.
			if(bTouchEffectDisp && back_draw_cnt==0){
				if(m_Star_Tex!=null){
					int sc=64;
					for(int i=0;i<16;i++){
						if(StarsLife[i]>0){
							Color col = Color.white;
							// Stars fade only over their last 8 frames: a life of 8 gives alpha
							// 0.8 and a life of 1 gives 0.1. Longer lives draw fully opaque.
							if(StarsLife[i]<9){
								col.a = 0.1f*StarsLife[i];
							}
							m_texMatAdd.color = col;
							// Size is 32 plus 0 to 4 steps of 5, so 32 to 52 pixels; srnd()%5 = 3
							// gives 47. The quad is centred on the star by subtracting half the
							// size.
							sc = (int)(32+srnd()%5*5);
							m_Star = new Java.RenderObjectTexture( m_Star_Tex,StarsPos[i].x-sc/2,StarsPos[i].y-sc/2,sc,sc);
							m_texMatAdd.mainTexture = m_Star.getTexture();
							m_texMatAdd.SetPass(0);
							GL.Begin( GL.QUADS );
							m_Star.draw();
							GL.End();
							m_Star = null;
						StarsLife[i]--;
						}
					}
				}
			}else{
				m_Star = null;
			}
			

			ConfigDialog.draw();
			
			DrawTouchArea();
			
			GL.LoadIdentity();
			Color col2 = Color.white;
			
			// The four black quads cover the area outside the centred, scaled game rectangle. For
			// a 1200-pixel-wide screen and a scaled game width of 1000, ofsx is 100, so the left
			// bar spans 0 to 101 and the right bar 1099 to 1200, each overlapping the game edge by
			// one pixel.
			float wide = Screen.width;
			float height = Screen.height;
			
			float ofsx = 0;
			float ofsy = 0;
			
			ofsx = (wide - ViewPort.GAME_WIDTH*ViewPort.scaleSizePar()) * 0.5f;
			ofsy = (height - ViewPort.GAME_HEIGHT*ViewPort.scaleSizePar()) * 0.5f;
			

			GL.Viewport (new Rect ( 0, 0, wide, height));
			// Top is 0 and bottom is the screen height, so y grows downward in the quad
			// coordinates below.
			GL.LoadPixelMatrix( 0.0f, wide, height, 0.0f );  //adjust
				m_primitiveColor.SetPass(0);
				GL.Begin( GL.QUADS);
				GL.Color(Color.black);
				GL.Vertex(new Vector3(ofsx,        0,0)); //LU
				GL.Vertex(new Vector3(wide-ofsx,   0,0)); //RU
				GL.Vertex(new Vector3(wide-ofsx,   ofsy,0));   //RD 
				GL.Vertex(new Vector3(ofsx,        ofsy,0));   //LD 

				GL.Vertex(new Vector3(ofsx,        height-ofsy,0)); //LU
				GL.Vertex(new Vector3(wide-ofsx,   height-ofsy,0)); //RU
				GL.Vertex(new Vector3(wide-ofsx,   height,0));   //RD 
				GL.Vertex(new Vector3(ofsx,        height,0));   //LD 
				
				GL.Vertex(new Vector3(wide-ofsx-1,        ofsy,0)); //LU
				GL.Vertex(new Vector3(wide,   			  ofsy,0)); //RU
				GL.Vertex(new Vector3(wide,   			  height-ofsy,0));   //RD 
				GL.Vertex(new Vector3(wide-ofsx-1,        height-ofsy,0));   //LD 
				
				GL.Vertex(new Vector3(0,                  ofsy,0)); //LU
				GL.Vertex(new Vector3(ofsx+1,        	  ofsy,0)); //RU
				GL.Vertex(new Vector3(ofsx+1,        	  height-ofsy,0));   //RD 
				GL.Vertex(new Vector3(0,                  height-ofsy,0));   //LD 
				
				GL.End();

		}

		/// <summary>
		/// Set to 960 for TOLL and 640 for WIDE by the orientation choices. flicProc compares it
		/// with 480, and the 0 set in Start is below that threshold.
		/// </summary>
		static float tenkeyHeight = 0;

		/// <summary>
		/// Rectangles indexed by KeypadPosPatern, compared against touch positions after
		/// ViewPort.getViewPointerPos conversion. The wide table differs only in SOFT_R, VIEW and
		/// SELECT, which move right to fit the 1136-wide view.
		/// </summary>
		static readonly Rect[] KeypadPosT = new Rect[(int)KeypadPosPatern.TENKEY_BAR+1]{
			new Rect( 1,       1,        135,  135),	//SOFT_L
			new Rect( 824,    1,        135, 135),	//SOFT_R
			new Rect( 12,  368 ,       256, 256),	//CURSOR
			new Rect( 7, 878,          175, 72),	//TENKEY
			new Rect( 0, 0 ,      960, 640),							//VEIW		
			new Rect( 770,   450 ,       128, 128),										//SELECT	
			new Rect( 12,  368 ,         256, 80 ),//UP_ON
			new Rect( 12,  368 ,         80,  256),//LEFT_ON
			new Rect( 188,  368 ,        80,  256),//RIGHT_ON
			new Rect( 12,  544 ,         256, 80 ),//DOWN_ON
			new Rect( 7,878     ,175, 72),					//TENKEY_ON
			new Rect( 770,   450,         128,128),	//SELECT_ON
			new Rect( 0, 126,      640, 11)	//TENKEY_BAR

		};
		static readonly Rect[] KeypadPosT_Wide = new Rect[(int)KeypadPosPatern.TENKEY_BAR+1]{
			new Rect( 1,       1,        135,  135),	//SOFT_L
			new Rect( 1000,    1,        135, 135),	//SOFT_R
			new Rect( 12,  368 ,       256, 256),	//CURSOR
			new Rect( 7, 878,          175, 72),	//TENKEY
			new Rect( 0, 0 ,      1136, 640),   //VEIW		
			new Rect( 946,   450 ,       128, 128),										//SELECT	
			new Rect( 12,  368 ,         256, 80 ),//UP_ON
			new Rect( 12,  368 ,         80,  256),//LEFT_ON
			new Rect( 188,  368 ,        80,  256),//RIGHT_ON
			new Rect( 12,  544 ,         256, 80 ),//DOWN_ON
			new Rect( 7,878     ,175, 72),					//TENKEY_ON
			new Rect( 946,   450,         128,128),	//SELECT_ON
			new Rect( 0, 126,      640, 11)	//TENKEY_BAR

		};

		void Update ()
		{
			update();
		}

		void OnGUI ()
		{
		}

		/// <summary>
		/// Frame rate currently applied through Application.targetFrameRate. It is loaded from and
		/// saved to PlayerPrefs by UserConfig.
		/// </summary>
		public static int m_frameRate;

		public static int getFrameLate(){
			return m_frameRate;
		}
		
		/// <summary>
		/// Runs only in the Windows and macOS editors and the Linux player, and turns the left
		/// mouse button into the same phase sequence as a touch. A click pressed and released in
		/// consecutive frames goes TOUCH_DOWN then NONE, with no TOUCH_UP, because the release only
		/// reports TOUCH_UP after PRESS.
		/// </summary>
		private void setMouseStatus()
		{
			if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.OSXEditor)
			{
				if(Input.GetMouseButton(0))
				{
					if(m_status[0].m_type==Status.Type.NONE)
					{
						m_status[0].m_type = Status.Type.TOUCH_DOWN;
						// Captured only on the down frame. tapPosOpt is always converted as if the
						// view were WIDE and is what the settings screens hit-test, while tapPos
						// uses the current orientation.
						tapPos = Input.mousePosition;
						tapPosOpt = Input.mousePosition;
						Java.ViewPort.getViewPointerPos( Java.ViewPort.Mode.WIDE , ref tapPosOpt );
						Java.ViewPort.getViewPointerPos( ref tapPos );
					}
					else
					{
						m_status[0].m_type = Status.Type.PRESS;
					}
				}
				else
				{
					m_TouchUpWaitSw = false;
					StarsTapWait = 60;
					if(m_status[0].m_type == Status.Type.PRESS)
					{
						m_status[0].m_type = Status.Type.TOUCH_UP;
						tapPos = new Vector2( -1, -1 );
						tapPosOpt = new Vector2( -1, -1 );
					}
					else
					{
						m_status[0].m_type = Status.Type.NONE;
					}
				}
				
				//タッチエンジン用
				if(m_status [0].m_type != Status.Type.NONE) {
					float ofsx=0;
					float ofsy=0;
					if(m_status [0].m_type != Status.Type.TOUCH_DOWN)
					{
						// When the pointer stays within 24 pixels of last frame and the tap wait
						// has expired, the spawn is jittered by -32 to +32 in steps of 8: srnd()%9
						// = 2 gives -16. Otherwise the wait keeps counting down, going below 0
						// while the pointer moves.
						if(Vector2.Distance(bakTouchPos,(Vector2)Input.mousePosition)<24 && StarsTapWait<=0)
						{
							ofsx =-32+srnd()%9*8.0f;
							ofsy =-32+srnd()%9*8.0f;
						}else{
							StarsTapWait--;
						}
					}
					// The raw mouse position is kept here, and update converts it later. A
					// position of exactly (0,0) would be read as no input there.
					m_status [0].pos = Input.mousePosition;
					
					// At most one star is spawned per frame, in the first free slot. If all 16 are
					// alive, no star is added.
					for(int i=0;i<16;i++){
						if(bTouchEffectDisp){
							if(StarsLife[i]==0){
								StarsPos[i].x = m_status [0].pos.x;
								StarsPos[i].y = m_status [0].pos.y;
							Java.ViewPort.getViewPointerPos( ref StarsPos[i] );
								
								StarsPos[i].x += ofsx;
								StarsPos[i].y += ofsy;
								// Only a positive offset on either axis shortens life to 10. For
								// example, offsets (-16,-8) keep the full 16.
								if(ofsx>0 || ofsy>0){
									StarsLife[i] = 10;
								}else{
									StarsLife[i] = 16;
								}
								break;
							}
						}else{
							StarsLife[i] = 0;
						}
					}
					bakTouchPos = Input.mousePosition;
				}
				
				
			}
		}
		
		//AndroidはタッチIDの欠けに対処する必要がある。
		//   ある時　0,1,3
		//	 ある時　0,1,2

		private void setTuchPanelStatus()
		{
			// Every touch overwrites slot 0, so with several fingers the last entry in
			// Input.touches decides the phase and position.
			foreach(var touch in Input.touches)
			{
				switch (touch.phase)
				{
				case TouchPhase.Began:
					m_status[0].m_type = Status.Type.TOUCH_DOWN;
				break;
				// A cancel and an unknown phase both end as NONE rather than TOUCH_UP, so update
				// computes no flick for them.
				case TouchPhase.Canceled:
					{
						if(m_TouchUpWaitSw==true){
							m_InputWait = 2;
							m_TouchUpWaitSw = false;
						}
						m_status[0].m_type = Status.Type.NONE;
						break;
					}
				case TouchPhase.Ended:
					{
						if(m_TouchUpWaitSw==true){
							m_InputWait = 2;
							m_TouchUpWaitSw = false;
						}
						m_status[0].m_type = Status.Type.TOUCH_UP;
						StarsTapWait = 60;
						break;
					}
				case TouchPhase.Moved:
					m_status[0].m_type = Status.Type.PRESS;
				break;
				case TouchPhase.Stationary:
					m_status[0].m_type = Status.Type.PRESS;
				break;
				default:
					if(m_TouchUpWaitSw==true){
						m_InputWait = 2;
						m_TouchUpWaitSw = false;
					}
					m_status[0].m_type=Status.Type.NONE;
					break;
				}
				// The position is cleared first, so a touch whose fingerId is outside 0 to 4 keeps
				// (0,0), and update then turns it into NONE.
				m_status [0].pos.x = 0;	
				m_status [0].pos.y = 0;	
				
				if(m_status [0].m_type != Status.Type.NONE) {
					if( touch.fingerId >=0 && touch.fingerId<5 ) {
						float ofsx=0;
						float ofsy=0;
						if(m_status [0].m_type != Status.Type.TOUCH_DOWN)
						{
							if(Vector2.Distance(bakTouchPos,(Vector2)touch.position)<24 && StarsTapWait<=0)
							{
								ofsx =-32+srnd()%9*8.0f;
								ofsy =-32+srnd()%9*8.0f;
							}else{
								StarsTapWait--;
							}
						}

						m_status [0].pos = touch.position;
						
						// Unlike the mouse path, stars spawn here even when the effect is off.
						// Only drawing checks bTouchEffectDisp.
						for(int i=0;i<16;i++){
						if(StarsLife[i]==0){
							// While the finger barely moves and the wait is still running, new
							// stars are pinned to the previous frame's position instead of
							// following small movements.
							if(Vector2.Distance(bakTouchPos,m_status [0].pos)<24 && StarsTapWait>0)
							{
								StarsPos[i].x = bakTouchPos.x;
								StarsPos[i].y = bakTouchPos.y;
							}else{
								StarsPos[i].x = m_status [0].pos.x;
								StarsPos[i].y = m_status [0].pos.y;
							}
							Java.ViewPort.getViewPointerPos( ref StarsPos[i] );
							
							StarsPos[i].x += ofsx;
							StarsPos[i].y += ofsy;
							
							if(ofsx>0 || ofsy>0){
								StarsLife[i] = 10;
							}else{
								StarsLife[i] = 16;
							}
							break;
						}
						}
						bakTouchPos = touch.position;
					}
				}
				
			}
		}
		
		/// <summary>
		/// Current screen state. It decides which label queue DrawString uses and which overlay
		/// ConfigDialog.draw queues.
		/// </summary>
		public static Mode m_mode;
		
		private static SELECT_MODE m_selectMode;
		public enum SELECT_MODE {
			BUTTON,
			VIEW,
		}
		
		private static Status[] m_status;
		
		/// <summary>
		/// m_keyData comes from on-screen hit tests and m_keyData2 from the keyboard. Both are
		/// cleared at the start of every update and combined by getKeypadState.
		/// </summary>
		private static int  m_keyData;
		private static int  m_keyData2;
		private static int  m_keyData_old;

		private Vector2 tapPos;
		private Vector2 tapPosOpt;
		private Vector2 releasePos;
		private bool option;
		private bool kakin;
		private bool tenkey;
		private static float gradationAlpha = 80;
		
		private static RenderObjectTexture style1 = null;
		private static RenderObjectTexture style2 = null;
		private static RenderObjectTexture koukoku = null;
		private static RenderObjectTexture seihin = null;

		private static string softKeyLabel_L = string.Empty;
		private static string softKeyLabel_R = string.Empty;
		
		/// <summary>
		/// Number-pad rectangles indexed by TenkeyPosPatern, one table for TOLL and one for WIDE
		/// orientation.
		/// </summary>
		private readonly Rect[] TenkeyPosT = new Rect[(int)TenkeyPosPatern.OPTION+1] {
				new Rect( 64,  174,   210 , 83),		//SOFT_L
				new Rect( 366,  174,   210 , 83),		//SOFT_R
				new Rect( 26, 286 ,  176 , 92),			//_1
				new Rect( 232, 286 ,  176 , 92),		//_2
				new Rect( 438, 286 ,  176 , 92),		//_3
				new Rect( 26, 403 ,  176 , 92),			//_4
				new Rect( 232, 403 ,  176 , 92),		//_5
				new Rect( 438, 403 ,  176 , 92),		//_6
				new Rect( 26, 523 ,  176 , 92),			//_7
				new Rect( 232, 523 ,  176 , 92),		//_8
				new Rect( 438, 523 ,  176 , 92),		//_9
				new Rect( 26, 643 ,  176 , 92),			//ASTERISK
				new Rect( 232,  643,  176 , 92),		//_0
				new Rect( 438, 643 ,  176 , 92),		//SHARP
				new Rect( 216, 861,    210 , 83),			//KAKIN
				new Rect( 54, 762,    210 , 83),			//CLOSE
				new Rect( 366, 762,    210 , 83),			//OPTION
		};
		
		private readonly Rect[] TenkeyPosW = new Rect[(int)TenkeyPosPatern.OPTION+1] {
				new Rect( 55,  86,   210 , 83),		//SOFT_L
				new Rect( 390,  86,   210 , 83),		//SOFT_R
				new Rect( 32, 200 ,  176 , 92),
				new Rect( 240, 200 ,  176 , 92),
				new Rect( 448, 200 ,  176 , 92),
				new Rect( 32, 304 ,  176 , 92),
				new Rect( 240, 304 ,  176 , 92),
				new Rect( 448, 304 ,  176 , 92),
				new Rect( 32, 408 ,  176 , 92),
				new Rect( 240, 408 ,  176 , 92),
				new Rect( 448, 408 ,  176 , 92),
				new Rect( 32, 512 ,  176 , 92),
				new Rect( 240,  512,  176 , 92),
				new Rect( 448, 512 ,  176 , 92),
				new Rect( 730, 317,    210 , 83),
				new Rect( 730, 416,    210 , 83),
				new Rect( 730, 515,    210 , 83)
		};
		
		private readonly Vector2[] LabelPos_T = new Vector2[] {
			new Vector2( 18, 80 ),			//SOFT_L
			new Vector2( 448, 80 ),		//SOFT_R
			new Vector2( 120,190 ),	//_1
			new Vector2( 400, 190 ),	//_3
		};
		private readonly Vector2[] LabelPos_W = new Vector2[] {
			new Vector2( 105, 40 ),		//SOFT_L
			new Vector2( 90, 140 ),		//SOFT_R
			new Vector2( 110,103 ),	//_1
			new Vector2( 420, 103 ),	//_3
		};
		public void setSelectMode( SELECT_MODE mode ) {
			m_selectMode = mode;
		}


		
		
		/// <summary>
		/// Per-frame pipeline in this order: clear the key masks and positions, read the keyboard,
		/// read the pointer unless an input wait is active, drop statuses with no position, derive
		/// flick and drag, convert positions to view space, release one-frame touch areas, then run
		/// keyProc and TouchAreaProc.
		/// </summary>
		private void update()
			{
			m_keyData = 0;
			m_keyData2 = 0;
			if(m_status == null){
				return;
			}
			for(int i=0;i<m_status.Length;i++){
				m_status[i].pos = Vector2.zero;
			}
			
			touch_disable = false;
			
			if(IApplication.KeybordUse()){
				KeybordProc();
			}
			
			// During an input wait, pointer input is not read and TouchDownPos is invalidated, so
			// a touch that began during the wait never produces a flick when it is released.
			if(m_InputWait == 0){
			if( Application.platform == RuntimePlatform.WindowsEditor ||	Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.OSXEditor)
			{
				setMouseStatus();
			}else
			{
				setTuchPanelStatus();
			}
			}else{
				TouchDownPos.x = -1;
				TouchDownPos.y = -1;
				if(m_InputWait<10){
					m_InputWait--;
				}else{
					m_InputWait=0;
				}
			}
			
			// Position (0,0) doubles as "no position", so a status left at zero by the reset
			// above, including one skipped by an input wait, becomes NONE.
			for(int i=0;i<m_status.Length;i++){
				if(m_status[i].pos.x == 0 && m_status[i].pos.y == 0){
					m_status [i].m_type = Status.Type.NONE;
				}
			}
			
			if( m_status[0].m_type == Status.Type.TOUCH_UP || m_status[0].m_type == Status.Type.PRESS){
				// Flick and drag need a valid down point. A release right after an input wait
				// therefore yields nothing.
				if(TouchDownPos.x >= 0 && TouchDownPos.y >= 0){
					
					if(m_status[0].m_type == Status.Type.TOUCH_UP){
						isDrag = false;
						// The flick is the release point minus the down point, both in view space.
						// A down at (100,200) and an up at (160,190) give (60,-10), which stays
						// until GetFlick reads it or a new touch starts.
						FlickDistance = m_status [0].pos;
						
						ViewPort.getViewPointerPos( ref FlickDistance );
						FlickDistance -= TouchDownPos;
						TouchDownPos.x = -1;
						TouchDownPos.y = -1;
					}else{
						// The drag is measured from the previous frame, not from the down point.
						// DragCnt counts held frames and feeds IsFlick.
						isDrag = true;
						DragDistance = m_status [0].pos;
						ViewPort.getViewPointerPos( ref DragDistance );
						DragDistance -= DragLastPos;
						DragLastPos = m_status [0].pos;
						ViewPort.getViewPointerPos(ref DragLastPos);
						DragCnt ++;
					}
				}
			}else if( m_status[0].m_type == Status.Type.TOUCH_DOWN){
				TouchDownPos.x = m_status [0].pos.x;
				TouchDownPos.y = m_status [0].pos.y;
				ViewPort.getViewPointerPos(ref TouchDownPos);
				DragLastPos = TouchDownPos;
				
				FlickDistance.x = 0;
				FlickDistance.y = 0;
				DragDistance.x = 0;
				DragDistance.y = 0;
				
				DragCnt = 0;
				
			}else if(m_status[0].m_type == Status.Type.NONE){
			isDrag = false;
			TouchDownPos.x = -1;
			TouchDownPos.y = -1;
			FlickDistance.x = 0;
			FlickDistance.y = 0;
			DragDistance.x = 0;
			DragDistance.y = 0;
			DragCnt = 0;
			}
			
			// TOUCH_UP positions are left raw. Both keyProc and TouchAreaProc return early on
			// TOUCH_UP, and the flick above converts its own copy.
			for(int i=0;i<m_status.Length;i++){
				if(m_status[i].m_type != Status.Type.TOUCH_UP && m_status[i].m_type !=Status.Type.NONE){
					ViewPort.getViewPointerPos( ref m_status[i].pos );
				}
			}
			
			// Hit flags last one frame. Areas registered with the clear flag, as CheckTouchArea
			// does, are released here before TouchAreaProc runs, so they must be registered again
			// every frame.
			touchAreaFlg = 0;
			for(int i=0;i<16;i++){
				if((touchAreaClearFlg & (ushort)(1<<i))!=0){
					ClearTouchArea(i);
					touchAreaClearFlg &=(ushort)~(1<<i);
				}
			}
			
			
			keyProc();
			TouchAreaProc();
		}
		
		/// <summary>
		/// Only one bit is reported per frame. The second chain overwrites the first, so holding
		/// Return and Up reports 0x00020000. A and Menu give the same bit as the left soft-key
		/// area, S gives the right one, and Return gives the select button's bit.
		/// </summary>
		private void KeybordProc(){
			if(Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter) || Input.GetKey("joystick button 0")){	
				m_keyData2 = 0x00100000;
			}else if(Input.GetKey(KeyCode.Asterisk) || Input.GetKey(KeyCode.KeypadMultiply)){
				m_keyData2 = 0x00000400;
			}else if(Input.GetKey(KeyCode.F3)){
				m_keyData2 = 0x00000800;
			}else if(Input.GetKey("joystick button 3") || Input.GetKey(KeyCode.P)){
				m_keyData2 = 0x00800000;
			}
							
			if(Input.GetKey(KeyCode.UpArrow) ){
				m_keyData2 = 0x00020000;
			}else if(Input.GetKey(KeyCode.DownArrow)){	
				m_keyData2 = 0x00080000;
			}else if(Input.GetKey(KeyCode.LeftArrow)){
				m_keyData2 = 0x00010000;
			}else if(Input.GetKey(KeyCode.RightArrow)){
				m_keyData2 = 0x00040000;
			}else if(Input.GetKey("0") || Input.GetKey("[0]")){
				m_keyData2 = 0x00000001;
			}else if(Input.GetKey("1") || Input.GetKey("[1]")){
				m_keyData2 = 0x00000002;
			}else if(Input.GetKey("2") || Input.GetKey("[2]")){
				m_keyData2 = 0x00000004;
			}else if(Input.GetKey("3") || Input.GetKey("[3]")){
				m_keyData2 = 0x00000008;
			}else if(Input.GetKey("4") || Input.GetKey("[4]")){
				m_keyData2 = 0x00000010;
			}else if(Input.GetKey("5") || Input.GetKey("[5]")){
				m_keyData2 = 0x00000020;
			}else if(Input.GetKey("6") || Input.GetKey("[6]")){
				m_keyData2 = 0x00000040;
			}else if(Input.GetKey("7") || Input.GetKey("[7]")){
				m_keyData2 = 0x00000080;
			}else if(Input.GetKey("8") || Input.GetKey("[8]")){
				m_keyData2 = 0x00000100;
			}else if(Input.GetKey("9") || Input.GetKey("[9]")){
				m_keyData2 = 0x00000200;
			}else if(Input.GetKey(KeyCode.LeftShift)){
				m_keyData2 = 0x04000000;	
			}else if(Input.GetKey(KeyCode.RightShift)){
				m_keyData2 = 0x08000000;	
			}else if(Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.Menu)){
				m_keyData2 = 0x00200000;
			}else if(Input.GetKey(KeyCode.S) || Input.GetKey("joystick button 2")){
				m_keyData2 = 0x00400000;
			}else if(Input.GetKey(KeyCode.D)){
				m_keyData2 = 0x01000000;
			}else if(Input.GetKey(KeyCode.C)){
				m_keyData2 = 0x00800000;
			}
		}
			
		/// <summary>
		/// For a touch that is down or held, sets the bit of every active area containing the
		/// position. A position marked (-1,-1) by keyProc matches no area on screen.
		/// </summary>
		void TouchAreaProc(){
			
			Status touch = m_status[0];
			
			if(touch.m_type == Status.Type.NONE){
				return;
			}
			if(touch.m_type == Status.Type.TOUCH_UP){
				return;
			}
			
			for(int i=0;i<16;i++){
				if((touchAreaActiveFlg & (ushort)(1<<i))!=0){
				if(isKeyHitRect(touch.pos,TouchAreaPos[i])){
					touchAreaFlg |= (ushort)(1<<i);
				}
				}
			}
		}
		
		/// <summary>
		/// Soft keys fire only on the down frame, while the select button and directions fire on
		/// every held frame. The cross is widened by 20 on each side, so the CURSOR rect
		/// (12,368,256,256) becomes (-8,348,296,296), and select grows by 10 on each side.
		/// </summary>
		void keyProc(){
			Status touch = m_status[0];
			
			if(touch.m_type == Status.Type.NONE){
				return;
			}
			if(touch.m_type == Status.Type.TOUCH_UP){
				return;
			}
			
			Rect[] KeypadPos = null;
			if(ViewPort.isWideScreen()){
				KeypadPos = KeypadPosT_Wide;
			}else{
				KeypadPos = KeypadPosT;
			}
			Rect cross = KeypadPos[(int)KeypadPosPatern.CURSOR];
			float ofs = 20;
			cross.x -= ofs;
			cross.width +=ofs*2;
			cross.y -= ofs;
			cross.height +=ofs*2;
			
			Rect select = KeypadPos[(int)KeypadPosPatern.SELECT];
			float ofsb = 10;
			select.x -= ofsb;
			select.width +=ofsb*2;
			select.y -= ofsb;
			select.height +=ofsb*2;
			
			
			if( isKeyHitRect( touch.pos, KeypadPos[(int)KeypadPosPatern.SOFT_L]) && touch.m_type == Status.Type.TOUCH_DOWN ) {
				m_keyData = 0x00200000;
			}else if( isKeyHitRect( touch.pos, KeypadPos[(int)KeypadPosPatern.SOFT_R]) && touch.m_type == Status.Type.TOUCH_DOWN ) {
				m_keyData = 0x00400000;
				
			}else if(bKeypadDisp>0){
					
				// In mode 2, any touch inside VIEW reports 0x02000000 and sets the position to
				// (-1,-1), so TouchAreaProc and later CheckTouchArea calls this frame see no
				// touch.
				if(bKeypadDisp==2){
					if( isKeyHitRect( touch.pos, KeypadPos[(int)KeypadPosPatern.VIEW]) ) {
						m_keyData = 0x02000000;
						m_status[0].pos.x = -1;
						m_status[0].pos.y = -1;	
					}
					return;
				}
				
				// Select is tested before the cross, so where the enlarged rectangles overlap, the
				// touch goes to select.
				if( isKeyHitRect( touch.pos, select) ) {
					//キーの判定の際にtapPosがガラクタなため対処。
					m_keyData = 0x00100000;
				}else if(isKeyHitRect( touch.pos, cross )){
				// With ofs_2 at 0, select_2 equals select, which the branch above has already
				// ruled out, so the direction is always computed here.
				Rect select_2 = select;
				float ofs_2 = 0;
				select_2.x += ofs_2;
				select_2.width -= ofs_2;
				select_2.y += ofs_2;
				select_2.height -= ofs_2;
					if(!isKeyHitRect( touch.pos, select_2 )){
						Vector2 center = Vector2.zero;
						center.x = KeypadPos[(int)KeypadPosPatern.CURSOR].x + KeypadPos[(int)KeypadPosPatern.CURSOR].width*0.5f;
						center.y = KeypadPos[(int)KeypadPosPatern.CURSOR].y + KeypadPos[(int)KeypadPosPatern.CURSOR].height*0.5f;
						Vector2 cos = touch.pos - center;
						
						// Acos of the x component gives the angle from the +x axis, from 0 to π.
						// Below π/4 is the right bit, above 3π/4 the left bit, and otherwise the
						// sign of y chooses. For centre (140,496), a touch at (250,500) gives
						// about 0.036, which selects 0x00040000. At the exact centre, 0/0 is NaN,
						// both tests fail and y is 0, so 0x00020000 is chosen.
						float kkk = Mathf.Acos(cos.x/Mathf.Sqrt(cos.x*cos.x+cos.y*cos.y));
						float angl = Mathf.PI/4;
						if(kkk<angl){
							m_keyData = 0x00040000;
						}else if(kkk>angl*3){
							m_keyData = 0x00010000;
						} else if( cos.y>0 ) {
							m_keyData = 0x00080000;
						}else{
							m_keyData = 0x00020000;
						}
					}
				}
			}
			
		}
		
		/// <summary>
		/// Soft keys, option, KAKIN and close test tapPos, the down position, while the digits test
		/// the current position. A finger that slides keeps the soft-key choice it started with but
		/// changes digits. Earlier entries win where rectangles overlap.
		/// </summary>
		void tenkeyProc(){
			
			Status touch = m_status[0];
			
			if(touch.m_type == Status.Type.NONE){
				return;
			}
			if(touch.m_type == Status.Type.TOUCH_UP){
				return;
			}
			Rect[] KeypadPos = null;
			Rect tenkeyBar = new Rect();
			
			KeypadPos = TenkeyPosT;
			// The close rectangle doubles as the bar that switches to Mode.CLOSE.
			if(Java.ViewPort.getOrientation()==Java.ViewPort.Mode.TOLL){
				KeypadPos = TenkeyPosT;
				tenkeyBar = TenkeyPosT[(int)TenkeyPosPatern.CLOSE];
			}else{
				KeypadPos = TenkeyPosW;
				tenkeyBar = TenkeyPosW[(int)TenkeyPosPatern.CLOSE];
			}
			
			if( isKeyHitRect( tapPos, KeypadPos[(int)TenkeyPosPatern.SOFT_L]) ) {
				m_keyData = 0x00200000;
			}else if( isKeyHitRect( tapPos, KeypadPos[(int)TenkeyPosPatern.SOFT_R]) ) {
				m_keyData = 0x00400000;
			}else if(isKeyHitRect( touch.pos, KeypadPos[(int)TenkeyPosPatern._1])) {
				m_keyData = 0x00000002;
			}else if(isKeyHitRect( touch.pos, KeypadPos[(int)TenkeyPosPatern._2])) {
				m_keyData = 0x00000004;
			}else if(isKeyHitRect( touch.pos, KeypadPos[(int)TenkeyPosPatern._3])) {
				m_keyData = 0x00000008;
			}else if(isKeyHitRect( touch.pos, KeypadPos[(int)TenkeyPosPatern._4])) {
				m_keyData = 0x00000010;
			}else if(isKeyHitRect( touch.pos, KeypadPos[(int)TenkeyPosPatern._5])) {
				m_keyData = 0x00000020;
			}else if(isKeyHitRect( touch.pos, KeypadPos[(int)TenkeyPosPatern._6])) {
				m_keyData = 0x00000040;
			}else if( isKeyHitRect( touch.pos, KeypadPos[(int)TenkeyPosPatern._7]) ) {
				m_keyData = 0x00000080;
			}else if( isKeyHitRect( touch.pos,KeypadPos[(int)TenkeyPosPatern._8]) ) {
				m_keyData = 0x00000100;
			}else if( isKeyHitRect( touch.pos, KeypadPos[(int)TenkeyPosPatern._9]) ) {
				m_keyData = 0x00000200;
			}else if( isKeyHitRect( touch.pos, KeypadPos[(int)TenkeyPosPatern.ASTERISK]) ) {
				m_keyData = 0x00000400;
			}else if( isKeyHitRect( touch.pos, KeypadPos[(int)TenkeyPosPatern._0]) ) {
				m_keyData = 0x00000001;
			}else if( isKeyHitRect( touch.pos, KeypadPos[(int)TenkeyPosPatern.SHARP]) ) {
				m_keyData = 0x00000800;
			}else if(isKeyHitRect( tapPos, KeypadPos[(int)TenkeyPosPatern.OPTION])) {
				option = true;
				
				if(IApplication.UseConfig()){
					m_mode = Mode.OPTION;
				}
			}
			else if(isKeyHitRect( tapPos, KeypadPos[(int)TenkeyPosPatern.KAKIN])) {
				kakin = true;
				
			}else if(isKeyHitRect( tapPos, tenkeyBar)) {
				tenkey = true;
				
				tapPos = touch.pos;
				m_mode = Mode.CLOSE;
					
			}
		}
		
		/// <summary>
		/// Runs only on release. With tenkeyHeight at 640 or 960 after an orientation choice the
		/// result is CLOSE; only the 0 set in Start gives OPEN.
		/// </summary>
		void flicProc(){
			
			Status touch = m_status[0];
			if(touch.m_type == Status.Type.TOUCH_UP){
				
				if(tenkeyHeight < 480){
					m_mode = Mode.OPEN;
				}else{
					m_mode = Mode.CLOSE;
				}
			}

		}

		/// <summary>
		/// Buttons respond on the down frame using tapPosOpt and a 210×83 box at configButtonPos.
		/// Each choice sets 3 on the chosen button and 0 on the rest of its group. HENKOU and
		/// TOJIRU are set here and consumed at the end of the same call, which switches the mode
		/// and saves the settings.
		/// </summary>
		void optionProc(){
			Status touch = m_status[0];
			
			if(touch.m_type == Status.Type.NONE){
				return;
			}
			
			if(touch.m_type == Status.Type.TOUCH_DOWN){
				if(isKeyHitButton( tapPosOpt, ConfigDialog.configButtonPos[(int)ConfigDialog.ConfigButton.TATE ], 210, 83 )){
					Java.ViewPort.setOrientation( Java.ViewPort.Mode.TOLL );
					tenkeyHeight = 960;
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.TATE] = 3;
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.YOKO] = 0;
				}else if(isKeyHitButton( tapPosOpt, ConfigDialog.configButtonPos[(int)ConfigDialog.ConfigButton.YOKO ], 210, 83 )){
					Java.ViewPort.setOrientation( Java.ViewPort.Mode.WIDE );
					tenkeyHeight = 640;
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.TATE] = 0;
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.YOKO] = 3;
				}else if(isKeyHitButton( tapPosOpt, ConfigDialog.configButtonPos[(int)ConfigDialog.ConfigButton.OSOI ], 210, 83 )){
					Application.targetFrameRate = ConfigDialog.FPStable[0];
					m_frameRate = ConfigDialog.FPStable[0];
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.OSOI] = 3;
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.HUTU] = 0;
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.HAYA] = 0;
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.KOUSOKU] = 0;
				}else if(isKeyHitButton( tapPosOpt, ConfigDialog.configButtonPos[(int)ConfigDialog.ConfigButton.HUTU ], 210, 83 )){
					Application.targetFrameRate = ConfigDialog.FPStable[1];
					m_frameRate = ConfigDialog.FPStable[1];
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.OSOI] = 0;
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.HUTU] = 3;
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.HAYA] = 0;
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.KOUSOKU] = 0;
				}else if(isKeyHitButton( tapPosOpt, ConfigDialog.configButtonPos[(int)ConfigDialog.ConfigButton.HAYA ], 210, 83 )){
					Application.targetFrameRate = ConfigDialog.FPStable[2];
					m_frameRate = ConfigDialog.FPStable[2];
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.OSOI] = 0;
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.HUTU] = 0;
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.HAYA] = 3;
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.KOUSOKU] = 0;
				}else if(isKeyHitButton( tapPosOpt, ConfigDialog.configButtonPos[(int)ConfigDialog.ConfigButton.KOUSOKU ], 210, 83 )){
					if(IApplication.DebugSpeedFlg()){
						Application.targetFrameRate = ConfigDialog.FPStable[3];
						m_frameRate = ConfigDialog.FPStable[3];
						ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.OSOI] = 0;
						ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.HUTU] = 0;
						ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.HAYA] = 0;
						ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.KOUSOKU] = 3;
					}

				}else if(isKeyHitButton( tapPosOpt, ConfigDialog.configButtonPos[(int)ConfigDialog.ConfigButton.GAMEN ], 210, 83 )){

					m_selectMode = SELECT_MODE.VIEW;
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.GAMEN] = 3;
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.BOTAN] = 0;
				}else if(isKeyHitButton( tapPosOpt, ConfigDialog.configButtonPos[(int)ConfigDialog.ConfigButton.BOTAN ], 210, 83 )){
					m_selectMode = SELECT_MODE.BUTTON;
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.GAMEN] = 0;
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.BOTAN] = 3;

				}else if(isKeyHitButton( tapPosOpt, ConfigDialog.configButtonPos[(int)ConfigDialog.ConfigButton.HENKOU ], 210, 83 )){
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.HENKOU] = 3;
				}else if(isKeyHitButton( tapPosOpt, ConfigDialog.configButtonPos[(int)ConfigDialog.ConfigButton.TOJIRU ], 210, 83 )){
					ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.TOJIRU] = 3;
				}
			}
			if(ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.HENKOU]==3){
				ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.HENKOU] = 0;
				m_mode = Mode.IMAGE_SELECT;
				UserConfig.Save();
			}
			if(ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.TOJIRU]==3){
				ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.TOJIRU] = 0;
				m_mode = Mode.TENKEY;
				UserConfig.Save();
			}
			
		}
		
		/// <summary>
		/// TOJIRU is only marked 3 here. The switch to TENKEY and the save happen when optionProc
		/// next sees that state.
		/// </summary>
		void imageSelectProc(){
			Status touch = m_status[0];
			
			if(touch.m_type == Status.Type.NONE){
				return;
			}
			
			if(touch.m_type == Status.Type.TOUCH_DOWN){
					if(isKeyHitButton( tapPosOpt, ConfigDialog.configButtonPos[(int)ConfigDialog.ConfigButton.IMAGE_NONE], 210, 83 )){
						ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.IMAGE_NONE] = 3;
						ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.IMAGE_HANA] = 0;
						m_imageType = ImageType.NORMAL;
					}else if(isKeyHitButton( tapPosOpt, ConfigDialog.configButtonPos[(int)ConfigDialog.ConfigButton.IMAGE_HANA], 210, 83 )){
						ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.IMAGE_NONE] = 0;
						ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.IMAGE_HANA] = 3;
						m_imageType = ImageType.CUTE;
					}else if(isKeyHitButton( tapPosOpt, ConfigDialog.configButtonPos[(int)ConfigDialog.ConfigButton.TOJIRU], 210, 83 )){
						ConfigDialog.ConfigStatus[(int)ConfigDialog.ConfigButton.TOJIRU] = 3;
					}
			}
		}
		
		/// <summary>
		/// Any phase except NONE is tested, including held and released frames. Tall orientation
		/// tests tapPosOpt against the _T buttons; other orientations test tapPos against the _W
		/// buttons.
		/// </summary>
		void gameEndProc(){
			Status touch = m_status[0];
			
			if(touch.m_type == Status.Type.NONE){
				return;
			}
			
			if(Java.ViewPort.getOrientation ()==Java.ViewPort.Mode.TOLL){
				if(isKeyHitButton( tapPosOpt ,ConfigDialog.configButtonPos[(int)ConfigDialog.ConfigButton.ASK_YES_T], 210, 83 )){
					Application.Quit();
				}else if(isKeyHitButton( tapPosOpt ,ConfigDialog.configButtonPos[(int)ConfigDialog.ConfigButton.ASK_NO_T], 210, 83 )){
					m_mode = Mode.PAD;
				}
				
	
			}else{
				if(isKeyHitButton(tapPos,ConfigDialog.configButtonPos[(int)ConfigDialog.ConfigButton.ASK_YES_W], 210, 83 )){
					Application.Quit();
				}else if(isKeyHitButton(tapPos,ConfigDialog.configButtonPos[(int)ConfigDialog.ConfigButton.ASK_NO_W],  210, 83 )){
					m_mode = Mode.PAD;
				}
			}
			
		}
						
		bool isKeyHitButton( Vector2 touchPos, Vector2 KeyArea, float w, float h ) {
			return isKeyHitRect( touchPos, new Rect( KeyArea.x, KeyArea.y, w, h ) );
		}
		
		/// <summary>
		/// Edges are exclusive: for rect (10,10,20,20), the point (10,15) misses. CheckTouchArea
		/// and GetTouchAreaOfsPos use inclusive bounds, so the same point hits there.
		/// </summary>
		bool isKeyHitRect( Vector2 touchPos, Rect KeyArea ) {
			if(KeyArea.x < touchPos.x && KeyArea.x+KeyArea.width > touchPos.x 
				&& KeyArea.y < touchPos.y && KeyArea.y+KeyArea.height > touchPos.y ) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Slot i of TouchAreaPos corresponds to bit i of each mask. Active marks a registered
		/// area, Flg marks a hit this frame, and ClearFlg marks an area to release at the next
		/// update.
		/// </summary>
		private static Rect[] TouchAreaPos = null;
		private static ushort touchAreaFlg = 0;
		private static ushort touchAreaActiveFlg = 0;
		private static ushort touchAreaClearFlg = 0;
		
		public static int SetTouchArea( int x, int y, int w, int h ){
			return SetTouchArea( x,y,w,h,-1,false);
		}
		
		public static int SetTouchArea( int x, int y, int w, int h ,int idx){
			return SetTouchArea( x,y,w,h,idx,false);
		}
		
		/// <summary>
		/// With idx -1, the first inactive slot is taken and its index returned, or -1 when all 16
		/// are in use. An explicit idx, which must be 0 to 15, is overwritten and returned even if
		/// that slot was already active.
		/// </summary>
		public static int SetTouchArea( int x, int y, int w, int h ,int idx, bool clear){
			if(idx==-1){
			for(int i=0;i<16;i++){
				if((touchAreaActiveFlg & (ushort)(1<<i))==0){
					TouchAreaPos[i].x = x;
					TouchAreaPos[i].y = y;
					TouchAreaPos[i].width = w;
					TouchAreaPos[i].height = h;
					touchAreaActiveFlg |= (ushort)(1<<i);
					if(clear){
						touchAreaClearFlg |= (ushort)(1<<i);
					}
					return i;
				}
			}
			}else{
				TouchAreaPos[idx].x = x;
				TouchAreaPos[idx].y = y;
				TouchAreaPos[idx].width = w;
				TouchAreaPos[idx].height = h;
				touchAreaActiveFlg |= (ushort)(1<<idx);
				if(clear){
					touchAreaClearFlg |= (ushort)(1<<idx);
				}
			}
			return idx;
		}
		
		static bool isDrag;
		static int DragCnt = 0;
		public static int GetDragCount(){
			return DragCnt;
		}
		/// <summary>
		/// Counts as a flick when the touch was held for at most 3 drag frames, whatever distance
		/// it covered.
		/// </summary>
		public static bool IsFlick( ){
			if(DragCnt>3 ){
				return false;
			}

			return true;
		}
		
		private static Vector2 TouchDownPos;
		private static Vector2 FlickDistance;
		private static Vector2 DragLastPos;
		private static Vector2 DragDistance;
		
		
		/// <summary>
		/// Reading consumes the value: a second call before the next release returns (0,0).
		/// </summary>
		public static Vector2 GetFlick( ){
			Vector2 ret = FlickDistance;
			FlickDistance.x = 0;
			FlickDistance.y = 0;
			return ret;
		}
		public static bool IsDrag(){
			return isDrag;
		}
		/// <summary>
		/// Unlike GetFlick, this does not reset; the value changes only in update.
		/// </summary>
		public static Vector2 GetDrag(){
			Vector2 ret = DragDistance;
			return ret;
		}
		
		public static void ClearTouchArea(){
			ClearTouchArea(-1);
		}
		/// <summary>
		/// update sets touch_disable back to false every frame, so this lasts only until the next
		/// update.
		/// </summary>
		public static void DisableTouchArea(){
			touch_disable = true;
		}
		public static void EnableTouchArea(){
			touch_disable = false;
		}
		/// <summary>
		/// Clearing everything also drops this frame's hit flags. Clearing one slot leaves its hit
		/// and clear bits unchanged.
		/// </summary>
		public static void ClearTouchArea(int idx){
			if(idx == -1){
				for(int i=0;i<16;i++){
					TouchAreaPos[i].x = -1;
					TouchAreaPos[i].y = -1;
					TouchAreaPos[i].width = 0;
					TouchAreaPos[i].height = 0;
				}
				touchAreaFlg	 = 0;
				touchAreaActiveFlg = 0;
			}else{
				TouchAreaPos[idx].x = -1;
				TouchAreaPos[idx].y = -1;
				TouchAreaPos[idx].width = 0;
				TouchAreaPos[idx].height = 0;
				
				touchAreaActiveFlg &= (ushort)~(1<<idx);
			}
		}
		public static void ClearTouchAreaFlg(){
			touchAreaFlg = 0;
		}
		
		/// <summary>
		/// Reports the hit flag set by TouchAreaProc in the latest update. idx must be 0 to 15.
		/// </summary>
		public static bool CheckTouchArea(int idx){
			if((touchAreaFlg & (ushort)(1<<idx))!=0){
				return true;
			}
			return false;
		}
		public static bool CheckTouchArea( int x, int y, int w, int h ){
			return CheckTouchArea(x,y,w,h,-1);
		}
		
		/// <summary>
		/// Defaults to is_double = true, so the area answers only on the touch-down frame.
		/// </summary>
		public static bool CheckTouchArea( int x, int y, int w, int h ,int idx ){
			return CheckTouchArea(x,y,w,h,idx,true);
		}
		
		private static bool touch_disable = false;
		/// <summary>
		/// Refuses while areas are disabled, during a touch-up wait, or during an input wait.
		/// Otherwise it registers the area with the clear flag, so it is released at the next
		/// update, and tests the current position with inclusive edges. A full table gives idx -1
		/// and always false.
		/// </summary>
		public static bool CheckTouchArea( int x, int y, int w, int h ,int idx,bool is_double ){
			if(touch_disable){
				return false;
			}
			if(m_TouchUpWaitSw==true){
				return false;
			}
			if(m_InputWait > 0){
				return false;
			}
			idx = SetTouchArea(  x,  y,  w,  h , idx,true);
			
			Status touch = m_status[0];
			if(is_double==false){
				if(touch.m_type == Status.Type.NONE){
					return false;
				}
				if(touch.m_type == Status.Type.TOUCH_UP){
					return false;
				}
			}else{
				// With is_double the area answers only on the touch-down frame. Without it, it answers
				// on every held frame.
				if(touch.m_type != Status.Type.TOUCH_DOWN){
					return false;
				}
			}
			
			if(idx!=-1){
			if(TouchAreaPos[idx].x <= touch.pos.x && 
			   touch.pos.x <= TouchAreaPos[idx].x+TouchAreaPos[idx].width&& 
			   TouchAreaPos[idx].y <= touch.pos.y && 
			   touch.pos.y <= TouchAreaPos[idx].y+TouchAreaPos[idx].height ){
				return true;
				}
			}
			return false;
		}
		public static Vector2 GetTouchAreaOfsPos( int x, int y, int w, int h  ){
			return GetTouchAreaOfsPos( x, y, w, h,true );
		}

		/// <summary>
		/// The area is registered before the guard checks, so a slot is used until the next update
		/// even when nothing is returned. A hit returns the offset inside the area: area
		/// (100,200,50,50) with a touch at (120,230) gives (20,30). A miss gives (-1,-1).
		/// </summary>
		public static Vector2 GetTouchAreaOfsPos( int x, int y, int w, int h ,bool bTrg ){
			int idx = SetTouchArea(  x,  y,  w,  h , -1, true);
			Vector2 ret = new Vector2(-1,-1);
			if(touch_disable){
				return ret;
			}
			if(m_TouchUpWaitSw==true){
				return ret;
			}
			if(m_InputWait > 0){
				return ret;
			}
			Status touch = m_status[0];
			if(bTrg==true){
				if(touch.m_type != Status.Type.TOUCH_DOWN){
					return ret;
				}
			}
			
			if(bTrg==false){
				if(touch.m_type == Status.Type.NONE){
					return ret;
				}
				if(touch.m_type == Status.Type.TOUCH_UP){
					return ret;
				}
			}
			
			if(idx!=-1){
			if(TouchAreaPos[idx].x <= touch.pos.x && 
			   touch.pos.x <= TouchAreaPos[idx].x+TouchAreaPos[idx].width&& 
			   TouchAreaPos[idx].y <= touch.pos.y && 
			   touch.pos.y <= TouchAreaPos[idx].y+TouchAreaPos[idx].height ){
					ret.x = touch.pos.x - TouchAreaPos[idx].x;
					ret.y = touch.pos.y - TouchAreaPos[idx].y;
				return ret;
				}
			}
			return ret;
		}
		
		private void DrawTouchArea(){
			for(int i=0;i<16;i++){
				if((touchAreaActiveFlg &(ushort)(1<<i))!=0){
					TouchAreaDraw(i);
				}
			}
		}
		
		private void PadPartDraw(int pos,int cut){

		}

		private void TouchAreaDraw(int idx){
			
		}
		
		public enum Label {
			SOFT_KEY_1 	= 0,
			SOFT_KEY_2	=1,
			LABEL_MAX		=2,
		};
		
		/// <summary>
		/// Only the two soft-key labels are stored; LABEL_MAX and other values are ignored.
		/// </summary>
		public static void setSoftLabel( Label num, string str ) {
			switch(num)  {
			case Label.SOFT_KEY_1:
				softKeyLabel_L	 = str;
				break;
			case Label.SOFT_KEY_2:
				softKeyLabel_R	 = str;
				break;
			}
		}
		
		/// <summary>
		/// Mode 0 masks m_keyData itself down to the two soft-key bits, so later calls in the same
		/// frame also see the masked value. Keyboard bits in m_keyData2 are always included.
		/// </summary>
		public static int getKeypadState (int mode) {
			if(mode==0){
				m_keyData &= ( 0x00200000 | 0x00400000 );
			}
			return ( m_keyData| m_keyData2 );
		}
		
		/// <summary>
		/// Indexes m_objctList, and MAX sets its length. A new layer must go before MAX.
		/// </summary>
		private enum KeyPadLayer {
			KEYPAD_W_BASE = 0,
			KEYPAD_T_BASE,
			KEYPAD_BUTTON,
			SOFTKEY_PAD_LABEL,
			GRADATION,
			TENKY_BUTTON,
			SOFTKEY_TENKEY_LABEL,
			OPTION,
			OPTION_STYLE,
			OPTION_BUTTON,
			OPTION_LABEL,
			MAX		
		};
		/// <summary>
		/// Indexes KeypadPosT and KeypadPosT_Wide. TENKEY_BAR must stay last because it sizes both
		/// tables.
		/// </summary>
		private enum KeypadPosPatern {
			SOFT_L = 0,
			SOFT_R,
			CURSOR,
			TENKEY,
			VIEW,
			SELECT,
			UP_ON,
			LEFT_ON,
			RIGHT_ON,
			DOWN_ON,
			TENKEY_ON,
			SELECT_ON,
			TENKEY_BAR
		}

		private enum KeypadCutPatern {
			SOFT_L = 0,
			SOFT_R,
			CURSOR,
			TENKEY,
			SELECT,
			SELECT_,
			SOFT_L_ON,
			SOFT_R_ON,
			UP_ON,
			DOWN_ON,
			LEFT_ON,
			RIGHT_ON,
			SELECT_ON,
			TENKEY_ON,
			BAR_TOLL,
			BAR_WIDE
		}
		
		/// <summary>
		/// Indexes TenkeyPosT and TenkeyPosW, sized by OPTION. Its order differs from
		/// TenKeyCutPatern, where 14 is OPTION rather than KAKIN.
		/// </summary>
		private enum TenkeyPosPatern {
			SOFT_L	= 0,		// 0
			SOFT_R,				// 1
			_1,					// 2
			_2,					// 3
			_3,					// 4
			_4,					// 5
			_5,					// 6
			_6,					// 7
			_7,					// 8
			_8,					// 9
			_9,					// 10
			ASTERISK,			// 11
			_0,					// 12
			SHARP,				// 13
			KAKIN,				// 14
			CLOSE,				// 15
			OPTION,				// 16
		}

		private enum TenKeyCutPatern {
			SOFT_L	= 0,		// 0
			SOFT_R,				// 1
			_1,					// 2
			_2,					// 3
			_3,					// 4
			_4,					// 5
			_5,					// 6
			_6,					// 7
			_7,					// 8
			_8,					// 9
			_9,					// 10
			ASTERISK,			// 11
			_0,					// 12
			SHARP,				// 13
			OPTION,				// 14
			KAKIN,				// 15
			CLOSE,				// 16
			SOFT_L_ON,			// 17
			SOFT_R_ON,			// 18
			_1_ON,				// 19
			_2_ON,				// 20
			_3_ON,				// 21
			_4_ON,				// 22
			_5_ON,				// 23
			_6_ON,				// 24
			_7_ON,				// 25
			_8_ON,				// 26
			_9_ON,				// 27
			ASTERISK_ON,		// 28
			_0_ON,				// 29
			SHARP_ON,			// 30
			OPTION_ON,			// 31
			KAKIN_ON,			// 32
			CLOSE_ON,			// 33
		}
		private enum ButtonPress : short {
			NONE = 0,
			SPOT,
			LIGHT,
			PRESS,
		}

		public enum SystemButtonMode {
			END = 0,
			SOFTKEY_LEFT,
			SOFTKEY_RIGHT,
			NONE,
		}
		
		
		/// <summary>
		/// Wraps the rectangles in a scaled-image render object and queues it on the given layer,
		/// doing nothing if the queues are not allocated yet.
		/// </summary>
		private void drawImageRequest( KeyPadLayer part, Rect viewRect, Rect cutRect ) {
			Image img = null;
			switch( part ) {
			case KeyPadLayer.KEYPAD_BUTTON:
				break;
			case KeyPadLayer.TENKY_BUTTON:
				break;
			case KeyPadLayer.KEYPAD_T_BASE:
				break;
			case KeyPadLayer.KEYPAD_W_BASE:
				break;
			}
			RenderObjectImageScale objct = new RenderObjectImageScale( img, viewRect, cutRect );
			if( m_objctList != null && m_objctList[(int)part] != null ) {
				m_objctList[(int)part].Enqueue( objct );
			}
		}
		
			/// <summary>
			/// Uses col1 for two corners and col2 for the other two, giving a two-colour gradient
			/// across the rectangle on the GRADATION layer.
			/// </summary>
			public void FillGradationRequest(float x,float y,float width,float height, int col1, int col2, int alpha ) {
				RenderObjectFillGradation objct = new RenderObjectFillGradation( x,y,width,height, col1, col1, col2, col2, alpha,m_primitiveColor );
				if( m_objctList != null ) {
					m_objctList[(int)KeyPadLayer.GRADATION].Enqueue( objct );
				}
			}
			
			/// <summary>
			/// Shifts the text by (10,3) and centres it in a 96-pixel field at size 32: a width of
			/// 64 gives ofs 16, drawn at x+26. The clip is a square twice the larger display side.
			/// The label goes to the number-pad label layer only in TENKEY mode. Start must have
			/// allocated m_objctList.
			/// </summary>
			public static void DrawString( string str, int x, int y ,Color color) {
				x +=10;
				y +=3;
				if(str==string.Empty)
					return;
				float ofs = 48-Java.Font.stringWidth(str,32)/2;
				RenderObjectString objct = new RenderObjectString ( str, (int)(x+ofs), y, m_font, m_fontColor, 32, Color.white );
				float w=Java.Display.Width();
				if(Java.Display.Width()<Java.Display.Height()){
					w=Java.Display.Height();
				}
				objct.setClip( new UnityEngine.Rect(0,0,w*2,w*2));
				if(m_mode!=Mode.TENKEY){
					m_objctList[(int)KeyPadLayer.SOFTKEY_PAD_LABEL].Enqueue( objct );
				}else {
					m_objctList[(int)KeyPadLayer.SOFTKEY_TENKEY_LABEL].Enqueue( objct );
				}
			}

		/// <summary>
		/// Returns a rect of the given size centred on the point: width 100 and height 40 around
		/// (200,300) give (150,280,100,40).
		/// </summary>
		private static Rect centeringRect( float width, float height, Vector2 center ) {
			float x = center.x-width*0.5f;
			float y = center.y-height*0.5f;
			return new Rect( x,y,width,height );
		}
		/// <summary>
		/// Scales only the size; the origin stays where it was.
		/// </summary>
		private static Rect scaledRect( float x, float y, float w, float h, float scale ) {
			w *= scale;
			h *= scale;
			return new Rect( x,y,w,h);
		}
		private static Rect scaledRect( Rect rect, float scale ) {
			float x = rect.x;
			float y = rect.y;
			float w = rect.width;
			float h = rect.height;
			return scaledRect( x,y,w,h,scale);
		}
		
		public enum Mode {
			PAD,
			TENKEY,
			OPTION,
			IMAGE_SELECT,
			GAME_END,
			OPEN,
			CLOSE,
			KAKIN,
			WAIT,
			FLIC
		};
		
		private class ImageButton {
			
			public ImageButton( ) { 

			}
			
			/// <summary>
			/// The four source rectangles step down by 89 pixels and match the cut offsets
			/// drawConfigImage picks for button states 1, 2, 3 and 0.
			/// </summary>
			private static Rect[] OptionCutRect = new Rect[]{
				new Rect( 766, 5,   210 ,83),
				new Rect( 766, 94 ,  210 ,83),
				new Rect( 766, 183 ,  210 ,83),
				new Rect( 766, 272,  210 ,83),
			};
			
			private static void draw(string name, Vector2 pos, int mode){
				
				Rect rect = new Rect(pos.x,pos.y,210,83);
				
				DrawString(name,(int)pos.x, (int)pos.y, Color.white );
			}
		}
		
		/// <summary>
		/// Shared settings-screen state: button states, button positions, label text and toggle
		/// flags. draw queues the overlays and builds the pad objects that OnRenderObject consumes.
		/// </summary>
		private class ConfigDialog {
			static Texture keypadStyleTex0;
			static Texture keypadStyleTex1;
			public static GUIStyle mainBack;
			public static GUIStyle subBack;
			public static Vector2 scrollPosition;
			public static bool toggle_re1;
			public static bool toggle_re2;
			public static bool toggle_re3;
			public static bool toggle_re4;
			public static bool toggle_re5;
			public static bool toggle_re6;
			public static bool toggle_re7;
			public static bool toggle_re8;
			public static bool toggle_re9;
			static Texture2D back;
			static Texture2D back2;
			static bool ToggleStyleBasic;
			static bool ToggleStyleDeco;
			static bool ToggleToll;
			static bool ToggleWide;
			static bool ToggleSlow;
			static bool ToggleNormal;
			static bool ToggleEary;
			static bool ToggleDebugEary;
			static bool ToggleView;
			static bool ToggleButton;
			static GUIStyle labelStyle;
			static GUIStyle buttonStyle;
			static GUIStyle toggleStyle;

			public ConfigDialog(){
				
			}
			
			public enum ConfigButton{
				TATE,
				YOKO,
				OSOI,
				HUTU,
				HAYA,
				KOUSOKU,
				GAMEN,
				BOTAN,
				HENKOU,
				TOJIRU,
				IMAGE_NONE,
				IMAGE_HANA,
				ASK_YES_T,
				ASK_NO_T,
				ASK_YES_W,
				ASK_NO_W,
				KAKIN_KOUKOKU,
				KAKIN_SEIHIN,
				MAX,
			}
			
			/// <summary>
			/// Entries 0 to 2 back the slow, normal and fast choices. Entry 3 is offered only when
			/// IApplication.DebugSpeedFlg is true.
			/// </summary>
			public static int[] FPStable = new int[] {10,15,20,60};

			public enum ConfigLabel{
				CONFIG_TITLE=0,
				GAMESPEED_TITLE,
				GAMESPEED_SLOW,
				GAMESPEED_NORMAL,
				GAMESPEED_EARY,
				GAMESPEED_DEBUG_EARY,
				VIEWMODE_TITLE,
				VIEWMODE_TOLL,
				VIEWMODE_WIDE,
				SELECTMODE_TITLE,
				SELECTMODE_VIEW,
				SELECTMODE_BUTTON,
				IMAGESELECT_TITLE,
				IMAGESELECT_CHANGE,
				IMAGE_NORMAL,
				IMAGE_CUTE,
				CONFIG_END,
				GAME_END_ASK,
				GAME_END_ASK_YES,
				GAME_END_ASK_NO,
				KAKIN_TITLE
				};
			
			/// <summary>
			/// Indexed by ConfigLabel, so both language tables must keep 21 entries in enum order.
			/// DrawConfig also uses raw indices into it.
			/// </summary>
			public static string[] ConfigLabelTable = null;
			
			static string[] ConfigLabelTable_J = new string[]{
				"設定画面",
				"ゲームスピード",
				"遅い",
				"普通",
				"早い",
				"高速",
				"画面モード",
				"縦向き",
				"横向き",
				"決定キー",
				"画面",
				"ボタン",
				"レイアウト",
				"変更",
				"標準",
				"花柄",
				"閉じる",
				"\u3000ゲームを終了しますか？",
				"はい",
				"いいえ",
				"課金ダイアログ"
			};
			static string[] ConfigLabelTable_E = new string[]{
				"__",
				"__",
				"__",
				"__",
				"__",
				"__",
				"__",
				"__",
				"__",
				"__",
				"__",
				"__",
				"__",
				"__",
				"__",
				"__",
				"__",
				"__",
				"__",
				"__",
				"__"
			};
			
			static Color barColor = new Color(0.173f,0.173f,0.173f);
			static Color backColor = new Color(0.027f,0.027f,0.027f);
			
			/// <summary>
			/// One state per ConfigButton. drawConfigImage reads 1 as off, 2 as turning on, 3 as on
			/// and 0 as turning off, and the input code writes only 0 and 3.
			/// </summary>
			public static short[] ConfigStatus = new short[(int)ConfigButton.MAX];
			
			
			/// <summary>
			/// Top-left corners of the 210×83 buttons in ConfigButton order. The input code
			/// hit-tests these same points.
			/// </summary>
			public static Vector2[] configButtonPos = new Vector2[(int)ConfigButton.MAX]{
				new Vector2(65,140),new Vector2(365,140),	//tate,yoko
				new Vector2(65,310),new Vector2(365,310),	//osoi,fuhu
				new Vector2(65,420),new Vector2(365,420),	//haya,fast
				new Vector2(65,590),new Vector2(365,590),	//gamen,button
				new Vector2(215,760),new Vector2(215,880),	//henkou,tojiru
				new Vector2(65,200),new Vector2(365,200),
				new Vector2(65,320),new Vector2(365,320),new Vector2(385,320),new Vector2(685,320),
				new Vector2(65,200),new Vector2(365,200)
			};
			static int strOfsY = 19;

			/// <summary>
			/// w and h are taken from Screen when the class is first used and are not recomputed
			/// after a resolution or orientation change.
			/// </summary>
			public static float offl = 50;
			public static float offh = offl * 2;
			public static float w = Screen.width - offh;
			public static float h = Screen.height - offh;

			/// <summary>
			/// Copies the current settings into the IMGUI toggles. A frame rate that is not one of
			/// the first three entries leaves all speed toggles at their previous values.
			/// </summary>
			public static void GUIinit(Langage lang){
				ChangeLanguage(lang);
				
				back 		= MakeTex( 600, 1, new Color(0.26f,0.26f,0.26f,1.0f));
				back2 		= MakeTex( 600, 1, new Color(0.32f,0.32f,0.32f,0.9f));
				
				switch (m_imageType) {
				case ImageType.NORMAL:
					ToggleStyleBasic = true;
					ToggleStyleDeco  = false;
					break;
				case ImageType.CUTE:
					ToggleStyleBasic = false;
					ToggleStyleDeco  = true;
					break;
				}
				if (Java.ViewPort.getOrientation () == Java.ViewPort.Mode.TOLL) {
					ToggleToll=true;
					ToggleWide=false;
				}else{
					ToggleToll=false;
					ToggleWide=true;
				}
				
				if (m_frameRate == FPStable [0]) {
					ToggleSlow     = true;
					ToggleNormal   = false;
					ToggleEary     = false;
				}
				if (m_frameRate == FPStable [1]) {
					ToggleSlow     = false;
					ToggleNormal   = true;
					ToggleEary     = false;
				}
				if (m_frameRate == FPStable [2]) {
					ToggleSlow     = false;
					ToggleNormal   = false;
					ToggleEary     = true;
				}
				if (m_selectMode == SELECT_MODE.BUTTON) {
					ToggleButton = true;
					ToggleView = false;
				} else {
					ToggleButton = false;
					ToggleView = true;	
				}

			}
			
			/// <summary>
			/// Any value other than ENGLISH, including NONE, falls through to the Japanese table.
			/// </summary>
			public static void ChangeLanguage(Langage lang){
				switch  (lang) {
				default:
				case Langage.JAPANESE:
					ConfigLabelTable = ConfigLabelTable_J;
					break;
				case Langage.ENGLISH:
					ConfigLabelTable = ConfigLabelTable_E;
					break;
				}
			}
			
			/// <summary>
			/// Queues a dimming overlay for option, image-select and KAKIN modes, or the quit
			/// dialog for GAME_END. With the pad shown, it picks the cursor texture from the key
			/// bits, checking left, then right, then up, then down, and builds it only after
			/// OnRenderObject has consumed the previous one.
			/// </summary>
			public static void draw(){
				
				
				if(m_mode==Mode.IMAGE_SELECT || m_mode == Mode.KAKIN || m_mode == Mode.OPTION){
					float maxFill=Java.Display.Height();
					if(Java.Display.Height()<Java.Display.Width()){
						maxFill=Java.Display.Width();
					}
					RenderObjectFillRect fillr = new  RenderObjectFillRect( 0.0f,0.0f,640.0f,1136.0f,m_primitiveColor,new Color(0.0f,0.0f,0.0f,0.5f));
					fillr.setClip(new Rect(0,0,640,1136));
					m_objctList[(int)KeyPadLayer.OPTION].Enqueue(fillr);

					RenderObjectFillRect fillr2 = new  RenderObjectFillRect( 20,0.0f,600,1136,m_primitiveColor,backColor);
					fillr2.setClip(new Rect(0,0,640,1136));
					m_objctList[(int)KeyPadLayer.OPTION].Enqueue(fillr2);

				}else if(m_mode == Mode.GAME_END){
					RenderObjectFillRect fillr = new  RenderObjectFillRect( 0.0f,0.0f,1136.0f,640.0f,m_primitiveColor,new Color(0.0f,0.0f,0.0f,0.5f));
					fillr.setClip(new Rect(0,0,1136,640));
					m_objctList[(int)KeyPadLayer.OPTION].Enqueue(fillr);
					drawGameEnd(340,170,600,300);
				}
				Rect[] KeypadPos = null;
				if(ViewPort.isWideScreen()){
					KeypadPos = KeypadPosT_Wide;
				}else{
					KeypadPos = KeypadPosT;
				}
				if(bKeypadDisp == 1){
					
					if(m_Keypad==null){
					if( ((m_keyData|m_keyData2)&0x00010000) != 0 ){
						if(m_KeypadLeft_Tex != null){
							m_Keypad = new Java.RenderObjectTexture( m_KeypadLeft_Tex,KeypadPos[(int)KeypadPosPatern.CURSOR].x,KeypadPos[(int)KeypadPosPatern.CURSOR].y,
																	KeypadPos[(int)KeypadPosPatern.CURSOR].width,KeypadPos[(int)KeypadPosPatern.CURSOR].height);
						}
					}else if( ((m_keyData|m_keyData2)&0x00040000) != 0 ){
						if(m_KeypadRight_Tex != null){
							m_Keypad = new Java.RenderObjectTexture( m_KeypadRight_Tex,KeypadPos[(int)KeypadPosPatern.CURSOR].x,KeypadPos[(int)KeypadPosPatern.CURSOR].y,
																	KeypadPos[(int)KeypadPosPatern.CURSOR].width,KeypadPos[(int)KeypadPosPatern.CURSOR].height);
						}
					}else if( ((m_keyData|m_keyData2)&0x00020000) != 0 ){
						if(m_KeypadUp_Tex != null){
							m_Keypad = new Java.RenderObjectTexture( m_KeypadUp_Tex,KeypadPos[(int)KeypadPosPatern.CURSOR].x,KeypadPos[(int)KeypadPosPatern.CURSOR].y,
																	KeypadPos[(int)KeypadPosPatern.CURSOR].width,KeypadPos[(int)KeypadPosPatern.CURSOR].height);
						}
					}else if( ((m_keyData|m_keyData2)&0x00080000) != 0 ){
						if(m_KeypadDown_Tex != null){
							m_Keypad = new Java.RenderObjectTexture( m_KeypadDown_Tex,KeypadPos[(int)KeypadPosPatern.CURSOR].x,KeypadPos[(int)KeypadPosPatern.CURSOR].y,
																	KeypadPos[(int)KeypadPosPatern.CURSOR].width,KeypadPos[(int)KeypadPosPatern.CURSOR].height);
						}
					}else{
						if(m_KeypadOff_Tex != null){
							m_Keypad = new Java.RenderObjectTexture( m_KeypadOff_Tex,KeypadPos[(int)KeypadPosPatern.CURSOR].x,KeypadPos[(int)KeypadPosPatern.CURSOR].y,
																	KeypadPos[(int)KeypadPosPatern.CURSOR].width,KeypadPos[(int)KeypadPosPatern.CURSOR].height);
						}
					}
					}
					if(m_Button==null){
					if( ((m_keyData|m_keyData2)&0x00100000) != 0 ){
						if(m_ButtonOn_Tex != null){
							m_Button = new Java.RenderObjectTexture( m_ButtonOn_Tex,KeypadPos[(int)KeypadPosPatern.SELECT].x,KeypadPos[(int)KeypadPosPatern.SELECT].y,
																	KeypadPos[(int)KeypadPosPatern.SELECT].width,KeypadPos[(int)KeypadPosPatern.SELECT].height);
						}
					}else{
						if(m_ButtonOff_Tex != null){
							m_Button = new Java.RenderObjectTexture( m_ButtonOff_Tex,KeypadPos[(int)KeypadPosPatern.SELECT].x,KeypadPos[(int)KeypadPosPatern.SELECT].y,
																	KeypadPos[(int)KeypadPosPatern.SELECT].width,KeypadPos[(int)KeypadPosPatern.SELECT].height);
						}
					}
					}
				}
			}
			
			/// <summary>
			/// Centres the label on centorX using half its measured width at size 32.
			/// </summary>
			public static void drawConfigString( ConfigLabel label, int centorX, int y, Rect clipRect ){
				string tagLabel = ConfigLabelTable[(int)label];
				float ofs  = Java.Font.stringWidth(tagLabel,32)/2;
	            RenderObjectString objct = new RenderObjectString( tagLabel, centorX-(int)ofs, y, m_font, m_fontColor, 32, new Color(1.0f,1.0f,1.0f) );
				objct.setClip( new UnityEngine.Rect(0,0,1136,1136));
					m_objctList[(int)KeyPadLayer.OPTION_LABEL].Enqueue( objct );
			}
			public static void drawConfigRect( int x, int y, int w, int h ,Color col ){
			RenderObjectFillRect objct = new RenderObjectFillRect ( x, y, w, h, m_primitiveColor, col );
				objct.setClip( new UnityEngine.Rect(x,y,w,h));
				m_objctList[(int)KeyPadLayer.OPTION].Enqueue( objct );
			}
			
			/// <summary>
			/// Chooses the source cut for a state from a column at x 766. States outside 0 to 3
			/// leave u and v at 0.
			/// </summary>
			public static void drawConfigImage( int button, int buttonMode){
				float x = configButtonPos[button].x;
				float y=  configButtonPos[button].y;
				
				float u=0;
				float v=0;
				
				if(buttonMode==1){//off
					u=766;	v=5;
				}else if(buttonMode==2){//off→onへの状態変化途中
					u=766;	v=94;
				}else if(buttonMode==3){//on
					u=766;	v=183;
				}else if(buttonMode==0){//on→offへの状態変化途中
					u=766;	v=272;
				}
			}
			/// <summary>
			/// Draws the section bars at fixed offsets below y, then the buttons and labels. Labels
			/// sit at x+150 and x+450 for the two columns and at x+300 for titles. With y at 0, the
			/// slow label is drawn at 310+19 = 329.
			/// </summary>
			public static void drawConfig(int x, int y, int w, int h){
			Rect m_Rect = new Rect(x,y,w,h);
			drawConfigRect(x,y,w,60,barColor);
			drawConfigRect(x,y+70,w,60,barColor);
			drawConfigRect(x,y+240,w,60,barColor);
			drawConfigRect(x,y+520,w,60,barColor);
			drawConfigRect(x,y+690,w,60,barColor);
			drawConfigRect(x,y+860,w,10,barColor);

			drawConfigImage(0,ConfigStatus[(int)ConfigButton.TATE]);
			drawConfigImage(1,ConfigStatus[(int)ConfigButton.YOKO]);
			drawConfigImage(2,ConfigStatus[(int)ConfigButton.OSOI]);
			drawConfigImage(3,ConfigStatus[(int)ConfigButton.HUTU]);
			drawConfigImage(4,ConfigStatus[(int)ConfigButton.HAYA]);
			if(Java.IApplication.DebugSpeedFlg()){
				drawConfigImage(5,ConfigStatus[(int)ConfigButton.KOUSOKU]);
			}
			drawConfigImage(6,ConfigStatus[(int)ConfigButton.GAMEN]);
			drawConfigImage(7,ConfigStatus[(int)ConfigButton.BOTAN]);
			drawConfigImage(8,ConfigStatus[(int)ConfigButton.HENKOU]);
			drawConfigImage(9,ConfigStatus[(int)ConfigButton.TOJIRU]);
			
			drawConfigString(ConfigLabel.CONFIG_TITLE,x+300,y+14,m_Rect );
			drawConfigString(ConfigLabel.VIEWMODE_TITLE,x+300,y+84,m_Rect  );
			drawConfigString(ConfigLabel.GAMESPEED_TITLE,x+300,y+254,m_Rect );
			drawConfigString(ConfigLabel.SELECTMODE_TITLE,x+300,y+534,m_Rect   );
			drawConfigString(ConfigLabel.IMAGESELECT_TITLE,x+300,y+704,m_Rect );
			drawConfigString(ConfigLabel.VIEWMODE_TOLL,x+150,y+140+strOfsY,m_Rect  );
			drawConfigString(ConfigLabel.VIEWMODE_WIDE,x+450,y+140+strOfsY,m_Rect  );
			drawConfigString(ConfigLabel.GAMESPEED_SLOW,x+150,y+310+strOfsY,m_Rect  );
			drawConfigString(ConfigLabel.GAMESPEED_NORMAL,x+450,y+310+strOfsY,m_Rect  );
			drawConfigString(ConfigLabel.GAMESPEED_EARY,x+150,y+420+strOfsY,m_Rect  );
			if(Java.IApplication.DebugSpeedFlg()){
				drawConfigString(ConfigLabel.GAMESPEED_DEBUG_EARY,x+450,y+420+strOfsY,m_Rect  );
			}
			drawConfigString(ConfigLabel.SELECTMODE_VIEW,x+150,y+590+strOfsY,m_Rect  );
			drawConfigString(ConfigLabel.SELECTMODE_BUTTON,x+450,y+590+strOfsY,m_Rect  );
			drawConfigString(ConfigLabel.IMAGESELECT_CHANGE,x+300,y+760+strOfsY,m_Rect  );
			drawConfigString(ConfigLabel.CONFIG_END,x+300,y+880+strOfsY,m_Rect   );
			}
			/// <summary>
			/// The yes/no labels use an absolute y of 339, not one relative to y. For the call
			/// (340,170,600,300), the title is centred at 470, or 630 in wide, and yes/no at 490
			/// and 790.
			/// </summary>
			public static void drawGameEnd ( int x,int y,int w, int h ){
				drawConfigRect( x,y,w,h,backColor );
				drawConfigRect( x,y,w,60,barColor );
				if(Java.ViewPort.getOrientation() == Java.ViewPort.Mode.TOLL){
					Rect m_Rect = new Rect(x,y,w,h);
					drawConfigString(ConfigLabel.GAME_END_ASK,(x+w)/2,y+14,m_Rect );
					drawConfigImage(12,0);
					drawConfigImage(13,0);
					drawConfigString(ConfigLabel.GAME_END_ASK_YES,x+150,320+strOfsY,m_Rect );
					drawConfigString(ConfigLabel.GAME_END_ASK_NO,x+450,320+strOfsY,m_Rect );
				}else{
					Rect m_Rect = new Rect(x,y,w,h);
					drawConfigString(ConfigLabel.GAME_END_ASK,(x+w)/2+160,y+14,m_Rect );
					drawConfigImage(14,0);
					drawConfigImage(15,0);
					drawConfigString(ConfigLabel.GAME_END_ASK_YES,x+150,320+strOfsY,m_Rect );
					drawConfigString(ConfigLabel.GAME_END_ASK_NO,x+450,320+strOfsY,m_Rect );
				}
			}
			/// <summary>
			/// The two textured objects are created once, on first call, and kept in static fields
			/// afterwards.
			/// </summary>
			public static void drawkakin(int x,int y ,int w,int h){//課金レイアウト描画
				Rect m_Rect = new Rect(x,y,w,h);
				drawConfigRect(x,y,w,h,backColor);
				drawConfigRect(x,y,w,60,barColor);
				drawConfigString(ConfigLabel.KAKIN_TITLE,(x+w)/2,y+14,m_Rect );
				
				if(koukoku==null){
					koukoku = new Java.RenderObjectTexture(m_koukokuTex,100,240,460,100);
				}
				if(seihin==null){
					seihin = new Java.RenderObjectTexture(m_seihinTex,100,620,460,100);
				}

			}

			public static void onGUI(){
			}
			
			/// <summary>
			/// Fills a width×height array with one colour and uploads it. Apply is needed before
			/// the texture can be drawn.
			/// </summary>
			private static UnityEngine.Texture2D MakeTex(int width, int height, Color col) {
				var pix = new Color[width*height];
				int i;
				for(i=0;i<pix.Length;i++){
					pix[i] = col;
				}
				
				var result = new Texture2D(width,height);
				result.SetPixels(pix);
				result.Apply();
				return result;
			}

			/// <summary>
			/// IMGUI version of the settings screen. Each group of toggles acts as a radio group: a
			/// checked toggle clears the others, and if a click leaves the group empty, the
			/// snapshot taken before the toggles restores the previous choice.
			/// </summary>
			private static void DrawConfig (int id) {
				mainBack	= new GUIStyle ();
				subBack		= new GUIStyle ();
				mainBack.normal.background = back;
				subBack.normal.background = back2;
				GUILayout.BeginArea (new Rect (offl, offl, w, h),mainBack);
				scrollPosition = GUILayout.BeginScrollView (scrollPosition, GUILayout.Width (w), GUILayout.Height (h));
				GUILayout.Label (ConfigLabelTable[0], labelStyle);

				GUILayout.BeginVertical(subBack);
				GUILayout.Label (ConfigLabelTable[6], labelStyle);
				GUILayout.BeginHorizontal();
				toggle_re1 = ToggleToll;
				toggle_re2 = ToggleWide;
				
				ToggleToll = GUILayout.Toggle (ToggleToll, ConfigLabelTable[7], toggleStyle);
				if(ToggleToll){
					Java.ViewPort.setOrientation( Java.ViewPort.Mode.TOLL );
					KeyPad.tenkeyHeight = 960;
					ToggleWide=false;
				}
				ToggleWide = GUILayout.Toggle (ToggleWide, ConfigLabelTable[8], toggleStyle);
				if(ToggleWide){
					Java.ViewPort.setOrientation( Java.ViewPort.Mode.WIDE );
					KeyPad.tenkeyHeight = 640;
					ToggleToll=false;
				}
				// Both toggles off means the user clicked the one already selected, so it is
				// turned back on.
				if(!ToggleToll && !ToggleWide){
					if(toggle_re1){
						ToggleToll = true;
					}
					else if(toggle_re2) {
						ToggleWide = true;
					}
				}			
				GUILayout.EndHorizontal();
				GUILayout.EndVertical();
				
				GUILayout.Space(10);
				GUILayout.BeginVertical(subBack);
				GUILayout.Label (ConfigLabelTable[1], labelStyle);
				GUILayout.BeginHorizontal();
				toggle_re3 = ToggleSlow;
				toggle_re4 = ToggleNormal;
				toggle_re5 = ToggleEary;
				ToggleSlow = GUILayout.Toggle (ToggleSlow, ConfigLabelTable[2], toggleStyle);
				if(ToggleSlow){
					Application.targetFrameRate = FPStable[0];
					KeyPad.m_frameRate = FPStable[0];
					ToggleNormal = false;
					ToggleEary = false;
					ToggleDebugEary = false;
					
				}
				ToggleNormal = GUILayout.Toggle (ToggleNormal, ConfigLabelTable[3], toggleStyle);
				if(ToggleNormal){
					Application.targetFrameRate = FPStable[1];
					KeyPad.m_frameRate = FPStable[1];
					ToggleSlow = false;
					ToggleEary = false;
					ToggleDebugEary = false;		
				}
				
				ToggleEary = GUILayout.Toggle (ToggleEary, ConfigLabelTable[4], toggleStyle);
				if(ToggleEary){
					Application.targetFrameRate = FPStable[2];
					KeyPad.m_frameRate = FPStable[2];
					ToggleSlow = false;
					ToggleNormal = false;
					ToggleDebugEary = false;
				}
				
				if(Java.IApplication.DebugSpeedFlg()){
				ToggleDebugEary = GUILayout.Toggle (ToggleDebugEary, ConfigLabelTable[5], toggleStyle);
				if(ToggleDebugEary){
					Application.targetFrameRate = FPStable[3];
					KeyPad.m_frameRate = FPStable[2];
					ToggleSlow = false;
					ToggleEary = false;
					ToggleNormal = false;
				}
				}
				// Only when no faster speed is on is the earlier choice restored, so an empty
				// group gets slow, normal or fast back from the snapshot.
				if( !ToggleNormal && !ToggleEary && !ToggleDebugEary){
					if(toggle_re3 == true){
					ToggleSlow = true;
					}
					else if( toggle_re4 ) {
						ToggleNormal = true;
					}
					else if( toggle_re5 ) {
						ToggleEary = true;
					}
				}
				
				GUILayout.EndHorizontal();
				GUILayout.EndVertical();
				GUILayout.Space(10);
				
				GUILayout.BeginVertical(subBack);
				GUILayout.Label (ConfigLabelTable[9], labelStyle);
				GUILayout.BeginHorizontal();
				toggle_re6 = ToggleButton;
				toggle_re7 = ToggleView;			
				
				ToggleView = GUILayout.Toggle (ToggleView, ConfigLabelTable[10], toggleStyle);
				if(ToggleView){
					m_selectMode = SELECT_MODE.VIEW;
					ToggleButton=false;
				}
				ToggleButton = GUILayout.Toggle (ToggleButton, ConfigLabelTable[11], toggleStyle);
				if(ToggleButton){
					m_selectMode = SELECT_MODE.BUTTON;
					ToggleView=false;
				}
				if( !ToggleButton && !ToggleView){
					if( toggle_re6 ){
						ToggleButton = true;
					}
					else if( toggle_re7 ) {
						ToggleView = true;
					}
				}
				
				GUILayout.EndHorizontal();
				GUILayout.EndVertical();
				GUILayout.Space(10);
				
				GUILayout.BeginVertical(subBack);
				GUILayout.Label (ConfigLabelTable[12], labelStyle);
				
				if (GUILayout.Button (ConfigLabelTable[13], buttonStyle)) {
				}
				GUILayout.EndVertical();
				GUILayout.Space(10);
				// Closing returns to number-pad mode and saves every setting at once.
				if (GUILayout.Button (ConfigLabelTable[16], buttonStyle)) {
					m_mode = Mode.TENKEY;
					UserConfig.Save ();
				}

				GUILayout.EndScrollView();
		  		GUILayout.EndArea ();
			}
			
			private static void DrawImageSelect (int id) {
			}
			
			public static void Exit(){
			}

			/// <summary>
			/// Scales text from the shorter screen side: with 720 pixels, scale is 4 and the label
			/// font is 28. Yes quits the application and no returns to PAD mode.
			/// </summary>
			private static void DrawAsk (int id) {
				float scale = 1.0f;
				if(Screen.width > Screen.height){
					scale = Screen.height/180.0f;
				}else{
					scale = Screen.width/180.0f;
				}
				labelStyle = new GUIStyle("label");
				labelStyle.fontSize = (int)(7.0f*scale);
				labelStyle.stretchHeight = false;
				labelStyle.stretchWidth = true;
				GUILayout.Label (ConfigLabelTable[(int)ConfigLabel.GAME_END_ASK], labelStyle);
				GUILayout.FlexibleSpace();
				buttonStyle = new GUIStyle("button");
				buttonStyle.stretchHeight = false;
				buttonStyle.stretchWidth = true;
				buttonStyle.fontSize = (int)(10.0f*ViewPort.scaleSizePar());
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				if (GUILayout.Button (ConfigLabelTable[(int)ConfigLabel.GAME_END_ASK_YES], buttonStyle)) {
					Application.Quit();
				}
				GUILayout.FlexibleSpace();
				if (GUILayout.Button (ConfigLabelTable[(int)ConfigLabel.GAME_END_ASK_NO], buttonStyle)) {
					m_mode = Mode.PAD;
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
			}

			public enum Langage{
				JAPANESE=0,
				ENGLISH,
				NONE,
			}
		}

	}

}
