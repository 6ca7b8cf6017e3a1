/*
 * Holds the two IME result codes: 0 committed, 1 canceled.
 */
namespace Java
{
	public class Canvas
	{
		public const int IME_CANCELED = 1;

		public const int IME_COMMITTED = 0;

		public Canvas()
		{
		}
	}
}
