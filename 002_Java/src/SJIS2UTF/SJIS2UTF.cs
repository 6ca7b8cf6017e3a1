using UnityEngine;

namespace SJIS2UTF
{
	public partial class SJIS2UTF
	{
	}
}
