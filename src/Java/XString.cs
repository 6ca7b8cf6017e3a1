/*
 * Wraps a .NET string that starts empty; length logs and then returns its character count.
 */
using UnityEngine;

namespace Java {
public class XString
{
	public string m_string;

	public XString()
	{
		Log.incompletion("XString.");
		m_string	= string.Empty;
	}

	public int length()
	{
		Log.incompletion("length.");
		return m_string.Length;
	}
}

}
