/*
 * Generates pseudo-random numbers with the 32-bit Mersenne Twister. A 624-word state table is
 * seeded from one value or a key array, regenerated as a block once all its words have been used,
 * and each word is tempered before it is returned. Values live in ulong but are kept to 32 bits by
 * masking after each step. The floating-point and ranged getters all draw from GetRand_uint32, so
 * they share one sequence.
 */
namespace PseudoRandom
{
	public class MersenneTwister
	{
		const int N = 624, M = 397;
		const ulong MATRIX_A = 2567483615;
		const ulong UPPER_MASK = 2147483648;
		const ulong LOWER_MASK = 2147483647;

		/// <summary>
		/// State words, each held below 2^32; mti is the next word to return, and a value of N or
		/// more means the table is used up and must be regenerated.
		/// </summary>
		ulong[] mt = new ulong[N];
		int mti = N + 1;


		public MersenneTwister()
		{
			SetSeed(new ulong[] { 291, 564, 837, 1110 });
		}


		public MersenneTwister(ulong s)
		{
			SetSeed(s);
		}


		public MersenneTwister(ulong[] init_key)
		{
			SetSeed(init_key);
		}


		/// <summary>
		/// シードの初期化
		/// </summary>
		/// <param name="s">シード値</param>
		public void SetSeed(ulong s)
		{
			// Fills the table from the seed, each word derived from the one before it; the loop
			// leaves mti at N, so the first draw regenerates the table.
			mt[0] = s & 4294967295;
			for (mti = 1; mti < N; ++mti) {
				mt[mti] = ((1812433253 * ((mt[mti - 1] ^ (mt[mti - 1] >> 30)))) + (ulong)mti);
				mt[mti] &= 4294967295;
			}
		}


		/// <summary>
		/// シードの初期化
		/// </summary>
		/// <param name="init_key">シードの指定</param>
		public void SetSeed(ulong[] init_key)
		{
			// The key array is mixed into a table that was first seeded from a fixed value.
			SetSeed((ulong)19650218);

			int i = 1;
			int j = 0;
			// Runs at least N steps, or more for keys longer than N, with i cycling over 1..N-1
			// and j cycling over the key.
			int rest = N > init_key.Length ? N : init_key.Length;
			for (; rest > 0; rest--) {
				mt[i] = (mt[i] ^ ((mt[i - 1] ^ (mt[i - 1] >> 30)) * 1664525)) + init_key[j] + (ulong)j;
				mt[i] &= 4294967295;
				i++;
				j++;
				if (i >= N) {
					mt[0] = mt[N - 1];
					i = 1;
				}
				if (j >= init_key.Length) {
					j = 0;
				}
			}
			for (rest = N - 1; rest > 0; rest--) {
				// The subtraction can wrap below zero in ulong; the mask keeps the result correct
				// modulo 2^32.
				mt[i] = (mt[i] ^ ((mt[i - 1] ^ (mt[i - 1] >> 30)) * ((ulong)1566083941))) - (ulong)i;
				mt[i] &= 4294967295;
				i++;
				if (i >= N) {
					mt[0] = mt[N - 1];
					i = 1;
				}
			}
			// Forces the top bit of the first word on, so the state is never all zero.
			mt[0] = UPPER_MASK;
		}


		/// <summary>
		/// 32bit符号なし整数の乱数を取得する
		/// </summary>
		/// <returns>乱数</returns>
		public ulong GetRand_uint32()
		{
			ulong y;
			ulong[] mag01 = new ulong[] { (ulong)0, MATRIX_A };
			// Each word combines the top bit of one word with the lower bits of the next, shifted
			// and XORed with the word M places ahead, wrapping past the end of the table.
			if (mti >= N) {
				int kk;
				if (mti == N + 1) {
					SetSeed((ulong)5489);
				}
				for (kk = 0; kk < N - M; ++kk) {
					y = (mt[kk] & UPPER_MASK) | (mt[kk + 1] & LOWER_MASK);
					mt[kk] = mt[kk + M] ^ (y >> 1) ^ mag01[y & 0x1];
				}
				for (; kk < N - 1; ++kk) {
					y = (mt[kk] & UPPER_MASK) | (mt[kk + 1] & LOWER_MASK);
					mt[kk] = mt[kk + (M - N)] ^ (y >> 1) ^ (mag01[y & 0x1]);
				}
				y = (mt[N - 1] & UPPER_MASK) | (mt[0] & LOWER_MASK);
				mt[N - 1] = mt[M - 1] ^ (y >> 1) ^ mag01[y & 0x1];
				mti = 0;
			}
			y = mt[mti++];

			// The tempering shifts and masks stay within 32 bits, so the result lies in 0 to
			// 2^32-1.
			y ^= (y >> 11);
			y ^= (y << 7) & (0x9d2c5680);
			y ^= (y << 15) & (0xefc60000);
			y ^= (y >> 18);

			return y;
		}


		/// <summary>
		/// 0.0～1.0の乱数を取得する
		/// </summary>
		/// <returns>乱数</returns>
		public double GetRand_real1()
		{
			// Dividing by 2^32-1 makes both ends reachable, giving [0,1]; GetRand_real2 divides by
			// 2^32 and never reaches 1.
			return ((double)GetRand_uint32()) * (1.0 / 4294967295.0);
		}


		/// <summary>
		/// 0.0～1.0の乱数を取得する
		/// </summary>
		/// <returns>乱数</returns>
		public double GetRand_real2()
		{
			return ((double)GetRand_uint32()) * (1.0 / 4294967296.0);
		}


		/// <summary>
		/// 0～iN-1の乱数を取得する
		/// </summary>
		/// <param name="iN">求める乱数の範囲</param>
		/// <returns>乱数</returns>
		public int GetRand_N(int iN)
		{
			// Scales by iN/2^32, so with iN 6 the largest word gives 5.99..., which truncates to
			// 5; for positive iN the results stay in 0..iN-1.
			return (int)(this.GetRand_uint32() * ((double)iN / (1.0 + (double)0xffffffff)));
		}


		/// <summary>
		/// 0～2^31-1の乱数を取得する
		/// </summary>
		/// <returns>乱数</returns>
		public int GetRand31()
		{
			// Dropping the low bit leaves 31 bits, so the int is never negative.
			return (int)(GetRand_uint32() >> 1);
		}
	}
}
