namespace GameSecurity {
	/// <summary>
	/// An int kept in memory only xor-ed with a random key, so the plain value is never stored.
	/// </summary>
	public struct safeInt {
		private int key;
		private int masked;

		public safeInt(int value) {
			key = System.Random.Shared.Next();
			masked = value ^ key;
		}

		public static implicit operator int(safeInt s) {
			return s.masked ^ s.key;
		}

		public static implicit operator safeInt(int value) {
			return new safeInt(value);
		}

		public override string ToString() {
			return ((int)this).ToString();
		}
	}
}
