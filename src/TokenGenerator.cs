/// <summary>
/// Hands out increasing int tokens, starting from Min, from a random point in the range, or from a
/// given seed.
/// </summary>
public class TokenGenerator
{
    public const int Min = 0x00010000;
    public const int Max = 0x3fffffff;

    private int value;

    public TokenGenerator(bool randomSeed = false)
    {
        this.value = randomSeed ? cSystem.GetRandom(TokenGenerator.Min, TokenGenerator.Max) : TokenGenerator.Min;
    }

    public TokenGenerator(int seed)
    {
        this.value = seed;
    }

    public int Now
    {
        get { return this.value; }
    }

    public int Next(out bool overflow)
    {
        // At Max the counter restarts at Min and overflow is set, so the token returned is Min +
        // 1.
        if (this.value == TokenGenerator.Max)
        {
            this.value = TokenGenerator.Min;
            overflow = true;
        }
        else
        {
            overflow = false;
        }

        ++this.value;

        return this.value;
    }

    public int Next()
    {
        bool o;
        return this.Next(out o);
    }
}
