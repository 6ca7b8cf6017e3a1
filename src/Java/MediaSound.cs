/*
 * Sound resource whose clip starts null; equals compares clip references, so two sounds holding
 * one clip match.
 */
using Java;
using UnityEngine;

namespace Java
{
	public class MediaSound : MediaResource
	{
		public const string AUDIO_3D_RESOURCES = "3d.resources";

		public MediaSound()
		{
			this.m_clip = null;
		}

		private void use(MediaResource overwritten, bool useOnce)
		{
		}

		public bool equals(MediaSound sound)
		{
			return this.m_clip == sound.m_clip;
		}
	}
}
