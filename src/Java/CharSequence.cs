/*
 * An empty class; constructing it sets no state and runs no code.
 */
using UnityEngine;

namespace Java{
	public class CharSequence{
		public CharSequence(){
			
		}
	}
}
