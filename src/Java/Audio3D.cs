/*
 * Declares an empty class whose constructor takes nothing and does nothing.
 */
using UnityEngine;
namespace Java{
	public class Audio3D{
		public Audio3D(){
			
		}
	}

}
