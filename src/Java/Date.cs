/*
 * Holds no data; its only member is an empty parameterless constructor.
 */
using UnityEngine;

namespace Java{
	public class Date{
		public Date(){
			
		}
	}
}
