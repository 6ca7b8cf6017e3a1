/*
 * Empty class with no state, used elsewhere as a general argument type.
 */
using System;

namespace Java
{
	public class Object
	{
		public Object()
		{
		}
	}
}
