/*
 * Media presenter whose methods all have empty bodies; getMediaResource returns null, so callers
 * get no resource and no playback.
 */
using Java;

namespace Java
{
	public class MediaPresenter
	{
		public MediaPresenter()
		{
		}

		public MediaResource getMediaResource()
		{
			return null;
		}

		public void play()
		{
		}

		public void setAttribute(int attrib, int value)
		{
		}

		public void setData(MediaData data)
		{
		}

		public void setMediaListener(MediaListener listener)
		{
		}

		public void stop()
		{
		}
	}
}
