using UnityEngine;
using System.Text;

namespace SJIS2UTF
{
	public partial class SJIS2UTF
	{
		static Encoding sjis;

		/// <summary>
		/// Decodes count bytes of Shift_JIS text (code page 932) from buf at index; ASCII bytes stay ASCII.
		/// </summary>
		public static string GetString(byte[] buf, int index, int count)
		{
			if (sjis == null) {
				Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
				sjis = Encoding.GetEncoding(932);
			}
			return sjis.GetString(buf, index, count);
		}
	}
}
