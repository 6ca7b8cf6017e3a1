/*
 * Holds an AudioClip for playback, null until a caller assigns one.
 */
using Java;
using UnityEngine;

namespace Java
{
	public class MediaResource
	{
		public AudioClip m_clip;

		public MediaResource()
		{
			this.m_clip = null;
		}
	}
}
