/*
 * Stores six integer score parts passed to the constructor in order. Sum returns their total, and
 * the fields are public, so a caller can change one part before summing.
 */
using OPS.Obfuscator.Attribute;

[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
public class ScoreBreakdown
{
	public ScoreBreakdown(int first, int second, int third, int fourth, int fifth, int sixth)
	{
		FirstPart = first;
		SecondPart = second;
		ThirdPart = third;
		FourthPart = fourth;
		FifthPart = fifth;
		SixthPart = sixth;
	}

	[NotObfuscatedCause("Because of the global Method obfuscation settings.")]
	public int Sum()
	{
		return FirstPart + SecondPart + ThirdPart + FourthPart + FifthPart + SixthPart;
	}

	public int FirstPart;

	public int SecondPart;

	public int ThirdPart;

	public int FourthPart;

	public int FifthPart;

	public int SixthPart;
}
