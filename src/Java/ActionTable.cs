/*
 * Stub action table: the constructor ignores its buffer, and both queries log an incompletion and
 * return -1.
 */
using UnityEngine;

namespace Java
{
public class ActionTable
{
	public ActionTable( byte[] buff )
	{
		Log.incompletion("ActionTable.");
	}

	public int getMaxFrame( int index )
	{
		Log.incompletion("getActionTable.");
		return -1;
	}

	public int getNumActions()
	{
		Log.incompletion("getActionTable.");
		return -1;
	}
}

}
