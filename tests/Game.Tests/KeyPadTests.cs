/*
 * Each case waits, then holds one key, and expects the game's getKeypadState(1) to give exactly
 * that key's bits.
 */
using Xunit;

public class KeyPadTests
{
	[Theory]
	[InlineData("Return", 0x00100000)]
	[InlineData("UpArrow", 0x00020000)]
	[InlineData("5", 0x00000020)]
	public void KeyHeldInTheHostReachesTheGameAsPadBits(string key, int bits)
	{
		GameRun run = new GameRun();
		Assert.Equal(0, run.Play("wait 2", key));
		Assert.Equal(bits, run.Static("KeyPad.KeyPad", "getKeypadState", 1));
	}

}
