/*
 * Declares a class with just an empty constructor and no other members.
 */
using UnityEngine;

namespace Java{
	public class Locale{
		public Locale(){
			
		}
	}
}
