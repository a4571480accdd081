public static class mathlib {
	/// <summary>
	/// baseNum raised to a non-negative whole power; power(-2, 3) is -8.
	/// </summary>
	public static int power(int baseNum, int exp) {
		int result = 1;
		for(int i = 0; i < exp; i++){
			result *= baseNum;
		}
		return result;
	}

	/// <summary>
	/// A negative number in brackets, "(-5)"; others as they are, "5".
	/// </summary>
	public static string bracketNegative(int n) {
		return n < 0 ? "(" + n.ToString() + ")" : n.ToString();
	}
}
