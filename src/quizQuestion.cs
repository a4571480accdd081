/*
 * Builds one random true-or-false equation for a quiz item and writes it to questionLabel as text.
 * setup stores the scoring values and the error bound, rolls whether the equation should be true,
 * resets the answer marks, and then calls one generator chosen by questionType. Each generator
 * draws operands and computes the true result. When the equation should be false, it shifts that
 * result by a random multiple of errMultiple, then formats the label. Most generators then
 * recompute correctEquation from the numbers actually shown, because clamping or sign flips can
 * turn an intended error true or a true result false. The algebra generators read
 * MainGameController.A and MainGameController.B, and MultDecimal relies on determineLCM and
 * divideByK to keep decimal products whole.
 */
using UnityEngine;

public class quizQuestion : MonoBehaviour {
	public UILabel questionLabel;
	public UILabel comboLabel;
	public UISprite oxSprite;
	public UILabel crossOut;
	/// <summary>
	/// Copied from setup's score argument; nothing in this class reads it afterwards.
	/// </summary>
	public int oScore;
	/// <summary>
	/// Copied from setup's timePenalty argument; like oScore, it is only stored here.
	/// </summary>
	public float xPenalty;
	/// <summary>
	/// Truth of the shown equation. setup rolls it at even odds, and signed generators re-roll it
	/// to about 70% true. While it is false, generators add an error offset. Most then overwrite it
	/// with a direct check of the displayed numbers.
	/// </summary>
	public bool correctEquation;

	/// <summary>
	/// Decimal factors below one, held in thousandths (divideByK prints 125 as 0.125). Entries pair
	/// by index with UnderOneMult, whose value times the entry is a multiple of 1000: 125 × 8 =
	/// 1000 and 375 × 8 = 3000.
	/// </summary>
	static int[] UnderOne = {125, 200, 250, 375, 400, 500, 600, 625, 750, 800, 875};
	static int[] UnderOneMult = {8, 5, 4, 8, 5, 2, 5, 8, 4, 5, 8};
	/// <summary>
	/// Factors between one and two in the same thousandths scheme, paired by index with
	/// OverOneMult: 1250 prints as 1.25, and 1250 × 8 = 10000. Each value array and its multiplier
	/// array must keep equal lengths, because one index drawn from the value array also reads the
	/// multiplier array.
	/// </summary>
	static int[] OverOne = {1125, 1200, 1250, 1375, 1400, 1500, 1600, 1625, 1750, 1800, 1875};
	static int[] OverOneMult = {8, 5, 8, 8, 5, 8, 5, 8, 8, 5, 8};

	// Use this for initialization
	public void setup (questionType type, int err, int score, float timePenalty) {
		// These four fields must be set before the switch, because every generator reads error and
		// correctEquation while building its text.
		oScore = score;
		xPenalty = timePenalty;
		// Even-odds roll for a true equation; generators with neg set replace it with a roll that
		// is true about 70% of the time.
		correctEquation = Random.value > 0.5f;
		error = err;
		// Resets the answer marks, so no mark from an earlier question stays visible when the new
		// equation is written.
		crossOut.enabled = false;
		oxSprite.spriteName = "n";
		comboLabel.text = string.Empty;
		// Maps each questionType to a generator. digit sets the operand size (1 gives 1..9, 2
		// gives 1..99, 3 gives 1..999), the second argument is errMultiple, and trailing flags
		// turn on signs or single exponents or coefficients. A type with no case leaves
		// questionLabel's text as it was.
		switch(type) {
		case questionType.AddOne:
			Add(1);
			break;
		case questionType.AddTen:
			Add(2);
			break;
		case questionType.AddTenB:
			// errMultiple 10 keeps every wrong sum a multiple of ten away from the true one, so
			// its last digit always matches and only the other digits give it away.
			Add(2, 10);
			break;
		case questionType.AddHundred:
			Add(3);
			break;
		case questionType.AddHundredB:
			Add(3, 10);
			break;
		case questionType.SubOne:
			Substract(1);
			break;
		case questionType.SubTen:
			Substract(2);
			break;
		case questionType.SubTenB:
			Substract(2, 10);
			break;
		case questionType.SubHundred:
			Substract(3);
			break;
		case questionType.SubHundredB:
			Substract(3, 10);
			break;
		case questionType.MultOne:
			Multiply(1);
			break;
		case questionType.MultOneB:
			// errMultiple 2 keeps a wrong product's parity the same as the true one's, so an
			// odd-even check cannot expose it.
			Multiply(1, 2);
			break;
		case questionType.MultOneEven:
			MultiplyEven(1, 2);
			break;
		case questionType.MultOneOdd:
			MultiplyOdd(1, 2);
			break;
		case questionType.MultTen:
			Multiply(2);
			break;
		case questionType.MultTenB:
			Multiply(2, 2);
			break;
		case questionType.MultHundred:
			Multiply(3);
			break;
		case questionType.MultDecimal:
			// The whole-number factor is drawn from 1..5 before LCM scaling. errMultiple 1000
			// moves a wrong answer by whole units in thousandths.
			MultDecimal(5, true, 1000);
			break;
		case questionType.MultDecimalB:
			MultDecimal(5, false, 1000);
			break;
		case questionType.DivOne:
			Divide(1);
			break;
		case questionType.DivTen:
			Divide(2);
			break;
		case questionType.DivHundred:
			Divide(3);
			break;
		case questionType.DivOneB:
			Divide(1, 2);
			break;
		case questionType.DivTenB:
			Divide(2, 2);
			break;
		case questionType.DivHundredB:
			Divide(3, 2);
			break;
		case questionType.MultOneNeg:
			Multiply(1, 1, true);
			break;
		case questionType.MultOneBNeg:
			Multiply(1, 2, true);
			break;
		case questionType.MultOneEvenNeg:
			MultiplyEven(1, 2, true);
			break;
		case questionType.MultOneOddNeg:
			MultiplyOdd(1, 2, true);
			break;
		case questionType.MultTenNeg:
			Multiply(2, 1, true);
			break;
		case questionType.MultTenBNeg:
			Multiply(2, 2, true);
			break;
		case questionType.MultDecimalNeg:
			// The signed form widens the first draw to 1..9 before LCM scaling.
			MultDecimal(9, true, 1000, true);
			break;
		case questionType.MultDecimalBNeg:
			MultDecimal(9, false, 1000, true);
			break;
		case questionType.DivOneNeg:
			Divide(1, 1, true);
			break;
		case questionType.DivTenNeg:
			Divide(2, 1, true);
			break;
		case questionType.DivOneBNeg:
			Divide(1, 2, true);
			break;
		case questionType.DivTenBNeg:
			Divide(2, 2, true);
			break;
		case questionType.AlgebraCompareOne:
			AlgebraCompare(1);
			break;
		case questionType.AlgebraCompareOneNeg:
			AlgebraCompare(1, true);
			break;
		case questionType.AlgebraCompareTen:
			AlgebraCompare(2);
			break;
		case questionType.AlgebraCompareTenNeg:
			AlgebraCompare(2, true);
			break;
		case questionType.AlgebraAddOne:
			AlgebraAdd(1);
			break;
		case questionType.AlgebraSubOne:
			AlgebraSub(1);
			break;
		case questionType.AlgebraMultOne:
			AlgebraMult(1, 2);
			break;
		case questionType.AlgebraDivOne:
			AlgebraDiv(1, 2);
			break;
		case questionType.AlgebraAddTen:
			AlgebraAdd(2);
			break;
		case questionType.AlgebraSubTen:
			AlgebraSub(2);
			break;
		case questionType.AlgebraMultTen:
			AlgebraMult(2, 2);
			break;
		case questionType.AlgebraDivTen:
			AlgebraDiv(2, 2);
			break;
		case questionType.AlgebraAddOneNeg:
			AlgebraAdd(1, 1, true);
			break;
		case questionType.AlgebraSubOneNeg:
			AlgebraSub(1, 1, true);
			break;
		case questionType.AlgebraMultOneNeg:
			AlgebraMult(1, 2, true);
			break;
		case questionType.AlgebraDivOneNeg:
			AlgebraDiv(1, 2, true);
			break;
		case questionType.AlgebraAddTenNeg:
			AlgebraAdd(2, 1, true);
			break;
		case questionType.AlgebraSubTenNeg:
			AlgebraSub(2, 1, true);
			break;
		case questionType.AlgebraMultTenNeg:
			AlgebraMult(2, 2, true);
			break;
		case questionType.AlgebraDivTenNeg:
			AlgebraDiv(2, 2, true);
			break;
		case questionType.AlgebraAddAlgebraOne:
			AlgebraAddAlgebra(1);
			break;
		case questionType.AlgebraSubAlgebraOne:
			AlgebraSubAlgebra(1);
			break;
		case questionType.AlgebraMultAlgebraOne:
			AlgebraMultAlgebra(1);
			break;
		case questionType.AlgebraDivAlgebraOne:
			AlgebraDivAlgebra(1);
			break;
		case questionType.AlgebraAddAlgebraTen:
			AlgebraAddAlgebra(2);
			break;
		case questionType.AlgebraSubAlgebraTen:
			AlgebraSubAlgebra(2);
			break;
		case questionType.AlgebraMultAlgebraTen:
			AlgebraMultAlgebra(2);
			break;
		case questionType.AlgebraDivAlgebraTen:
			AlgebraDivAlgebra(2);
			break;
		case questionType.AlgebraAddAlgebraOneB:
			AlgebraAddAlgebra(1, 1, true);
			break;
		case questionType.AlgebraSubAlgebraOneB:
			AlgebraSubAlgebra(1, 1, true);
			break;
		case questionType.AlgebraMultAlgebraOneB:
			AlgebraMultAlgebra(1, 2, true);
			break;
		case questionType.AlgebraDivAlgebraOneB:
			AlgebraDivAlgebra(1, 2, true);
			break;
		case questionType.AlgebraAddAlgebraTenB:
			AlgebraAddAlgebra(2, 1, true);
			break;
		case questionType.AlgebraSubAlgebraTenB:
			AlgebraSubAlgebra(2, 1, true);
			break;
		case questionType.AlgebraMultAlgebraTenB:
			AlgebraMultAlgebra(2, 2, true);
			break;
		case questionType.AlgebraDivAlgebraTenB:
			AlgebraDivAlgebra(2, 2, true);
			break;
		case questionType.PowerAddOne:
			PowerAdd(1);
			break;
		case questionType.PowerAddTen:
			PowerAdd(2, 10);
			break;
		case questionType.PowerSubOne:
			PowerSub(1);
			break;
		case questionType.PowerSubTen:
			PowerSub(2, 10);
			break;
		case questionType.PowerMultOne:
			PowerMult(1);
			break;
		case questionType.PowerMultTen:
			// powerMax 3 limits both exponents to 1 or 2, because the int Random.Range excludes
			// its upper bound.
			PowerMult(2, 10, false, 1, 3);
			break;
		case questionType.PowerDivOne:
			PowerDiv(1);
			break;
		case questionType.PowerDivTen:
			PowerDiv(2, 10);
			break;
		case questionType.PowerAddOneB:
			PowerAdd(1, 1, false, 1, 4, true);
			break;
		case questionType.PowerAddTenB:
			PowerAdd(2, 10, false, 1, 4, true);
			break;
		case questionType.PowerSubOneB:
			PowerSub(1, 1, false, 1, 4, true);
			break;
		case questionType.PowerSubTenB:
			PowerSub(2, 10, false, 1, 4, true);
			break;
		case questionType.PowerMultOneB:
			PowerMult(1, 2, false, 1, 4, true);
			break;
		case questionType.PowerMultTenB:
			PowerMult(2, 10, false, 1, 4, true);
			break;
		case questionType.PowerAddOneNeg:
			PowerAdd(1, 1, true);
			break;
		case questionType.PowerAddTenNeg:
			PowerAdd(2, 10, true);
			break;
		case questionType.PowerSubOneNeg:
			PowerSub(1, 1, true);
			break;
		case questionType.PowerSubTenNeg:
			PowerSub(2, 10, true);
			break;
		case questionType.PowerMultOneNeg:
			PowerMult(1, 2, true);
			break;
		case questionType.PowerMultTenNeg:
			PowerMult(2, 10, true, 1, 3);
			break;
		case questionType.PowerDivOneNeg:
			PowerDiv(1, 2, true);
			break;
		case questionType.PowerDivTenNeg:
			PowerDiv(2, 10, true);
			break;
		case questionType.AlgebraPowerAddOne:
			AlgebraPowerAdd(1);
			break;
		case questionType.AlgebraPowerAddTen:
			AlgebraPowerAdd(2, 10, false, 1, 4, false);
			break;
		case questionType.AlgebraPowerSubOne:
			AlgebraPowerSub(1);
			break;
		case questionType.AlgebraPowerSubTen:
			AlgebraPowerSub(2, 10, false, 1, 4, false);
			break;
		case questionType.AlgebraPowerMultOne:
			AlgebraPowerMult(1, 2, false, 1, 4, false);
			break;
		case questionType.AlgebraPowerMultTen:
			AlgebraPowerMult(2, 10, false, 1, 4, false);
			break;
		case questionType.AlgebraPowerDivOne:
			AlgebraPowerDiv(1, 2, false, 1, 4);
			break;
		case questionType.AlgebraPowerDivTen:
			AlgebraPowerDiv(2, 10, false, 1, 4);
			break;
		case questionType.AlgebraPowerAddOneB:
			AlgebraPowerAdd(1, 1, false, 1, 4, true);
			break;
		case questionType.AlgebraPowerAddTenB:
			AlgebraPowerAdd(2, 10, false, 1, 4, true);
			break;
		case questionType.AlgebraPowerSubOneB:
			AlgebraPowerSub(1, 1, false, 1, 4, true);
			break;
		case questionType.AlgebraPowerSubTenB:
			AlgebraPowerSub(2, 10, false, 1, 4, true);
			break;
		case questionType.AlgebraPowerMultOneB:
			AlgebraPowerMult(1, 2, false, 1, 4, true);
			break;
		case questionType.AlgebraPowerMultTenB:
			AlgebraPowerMult(2, 10, false, 1, 4, true);
			break;
		case questionType.AlgebraPowerAddAlgebra:
			// digit 0 sets each coefficient to 1 in the AlgebraPower*Algebra generators, so those
			// terms print as bare variables.
			AlgebraPowerAddAlgebra(0);
			break;
		case questionType.AlgebraPowerSubAlgebra:
			AlgebraPowerSubAlgebra(0);
			break;
		case questionType.AlgebraPowerMultAlgebra:
			AlgebraPowerMultAlgebra(0);
			break;
		case questionType.AlgebraPowerDivAlgebra:
			AlgebraPowerDivAlgebra(0);
			break;
		case questionType.AlgebraPowerAddAlgebraOne:
			AlgebraPowerAddAlgebra(1);
			break;
		case questionType.AlgebraPowerSubAlgebraOne:
			AlgebraPowerSubAlgebra(1);
			break;
		case questionType.AlgebraPowerMultAlgebraOne:
			AlgebraPowerMultAlgebra(1);
			break;
		case questionType.AlgebraPowerDivAlgebraOne:
			AlgebraPowerDivAlgebra(1);
			break;
		case questionType.AlgebraPowerAddAlgebraB:
			// The B cases pass singlePower, which fixes the second exponent at 1 and drops its
			// superscript from the text.
			AlgebraPowerAddAlgebra(0, 1, 1, 4, true);
			break;
		case questionType.AlgebraPowerSubAlgebraB:
			AlgebraPowerSubAlgebra(0, 1, 1, 4, true);
			break;
		case questionType.AlgebraPowerMultAlgebraB:
			AlgebraPowerMultAlgebra(0, 2, 1, 4, true);
			break;
		case questionType.AlgebraPowerAddAlgebraOneB:
			AlgebraPowerAddAlgebra(1, 1, 1, 4, true);
			break;
		case questionType.AlgebraPowerSubAlgebraOneB:
			AlgebraPowerSubAlgebra(1, 1, 1, 4, true);
			break;
		case questionType.AlgebraPowerMultAlgebraOneB:
			AlgebraPowerMultAlgebra(1, 2, 1, 4, true);
			break;
		}
	}

	/// <summary>
	/// Builds "x + y = s" with both addends in 1..rangemax. A wrong s is clamped into [2,
	/// 2·rangemax], the range of all true sums. If the clamp lands on the true sum, the flag
	/// becomes true and no new equation is drawn. With digit 1, 1 + 1 with offset -3 gives -1,
	/// which clamps to 2 and so counts as correct.
	/// </summary>
	void Add(int digit, int errMultiple = 1) {
		int rangemin = 1;
		int rangemax = 0;
		// Builds the largest number with digit nines: digit 1 gives 9, 2 gives 99, 3 gives 999.
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int sumMin = rangemin*2;
		int sumMax = rangemax*2;
		// The int form of Random.Range excludes its upper bound, so the +1 makes rangemax itself
		// reachable.
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int secondNum = Random.Range (rangemin, rangemax + 1);
		// The error term is errMultiple times a value in 1..error, with either sign at even odds.
		// It is added only when correctEquation is false.
		int sum = firstNum + secondNum + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		sum = Mathf.Clamp (sum, sumMin, sumMax);
		// Only ever sets the flag to true here. A false flag whose offset survived the clamp stays
		// false.
		if(firstNum + secondNum == sum) {
			correctEquation = true;
		}
		questionLabel.text = firstNum.ToString () + " + " + secondNum.ToString () + " = " + sum.ToString ();
	}

	/// <summary>
	/// Generates the same addition as Add but prints it as "s - y = x". The sum becomes the minuend
	/// and the first addend becomes the answer, and s - y = x holds exactly when x + y = s.
	/// </summary>
	void Substract(int digit, int errMultiple = 1) {
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int sumMin = rangemin*2;
		int sumMax = rangemax*2;
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int secondNum = Random.Range (rangemin, rangemax + 1);
		int sum = firstNum + secondNum + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		sum = Mathf.Clamp (sum, sumMin, sumMax);
		if(firstNum + secondNum == sum) {
			correctEquation = true;
		}
		questionLabel.text = sum.ToString () + " - " + secondNum.ToString () + " = " + firstNum.ToString ();
	}

	/// <summary>
	/// Builds "x × y = p" with x in 1..rangemax and y a single digit 1..9. Without neg, p is
	/// clamped into [1, 9·rangemax]. With neg, signs are applied after the offset and the flag is
	/// taken from the final numbers.
	/// </summary>
	void Multiply(int digit, int errMultiple = 1, bool neg = false) {
		if(neg) {
			// Signed mode discards setup's even roll and uses one that is true about 70% of the
			// time.
			correctEquation = Random.value > 0.3f;
		}
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int sumMin = rangemin*rangemin;
		int sumMax = rangemax*9;
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int secondNum = Random.Range (1, 10);
		int sum = firstNum * secondNum + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		if(!neg) {
			sum = Mathf.Clamp (sum, sumMin, sumMax);
		}
		// Each factor is negated at even odds. The result then takes the sign of the new product
		// 70% of the time and the opposite sign 30% of the time. Example: 7 × 3 = 21 with x
		// flipped becomes -7 × 3, and the 21 turns into -21 (correct) or stays 21 (wrong).
		if(neg) {
			firstNum *= Random.value > 0.5f ? -1 : 1;
			secondNum *= Random.value > 0.5f ? -1 : 1;
			sum *= Random.value > 0.3f ? ((firstNum * secondNum) > 0 ? 1 : -1) : ((firstNum * secondNum) > 0 ? -1 : 1);
		}
		// Recomputed from the displayed values. A right magnitude with the wrong sign counts as
		// false, and a clamp that lands on the true product counts as true.
		correctEquation = firstNum * secondNum == sum;
		questionLabel.text = firstNum.ToString () + " × " + secondNum.ToString () + " = " + sum.ToString ();
	}

	/// <summary>
	/// Like Multiply, but both factors are odd.
	/// </summary>
	void MultiplyOdd(int digit, int errMultiple = 2, bool neg = false) {
		if(neg) {
			correctEquation = Random.value > 0.3f;
		}
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int sumMin = rangemin*rangemin;
		int sumMax = rangemax*9;
		// (rangemax+1)/2 choices of k give 2k+1: 1, 3, 5, 7, 9 for digit 1 and the odd numbers up
		// to 99 for digit 2. The second factor is always one of 1, 3, 5, 7 or 9.
		int firstNum = Random.Range (0, (rangemax+1)/2)*2 + 1;
		int secondNum = Random.Range (0, 5)*2 + 1;
		int sum = firstNum * secondNum + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		if(!neg) {
			sum = Mathf.Clamp (sum, sumMin, sumMax);
		}
		if(neg) {
			firstNum *= Random.value > 0.5f ? -1 : 1;
			secondNum *= Random.value > 0.5f ? -1 : 1;
			sum *= Random.value > 0.3f ? ((firstNum * secondNum) > 0 ? 1 : -1) : ((firstNum * secondNum) > 0 ? -1 : 1);
		}
		correctEquation = firstNum * secondNum == sum;
		questionLabel.text = firstNum.ToString () + " × " + secondNum.ToString () + " = " + sum.ToString ();
	}

	/// <summary>
	/// Like Multiply, but both factors are even. The even errMultiple from the call sites keeps
	/// wrong answers even, like every true product here.
	/// </summary>
	void MultiplyEven(int digit, int errMultiple = 2, bool neg = false) {
		if(neg) {
			correctEquation = Random.value > 0.3f;
		}
		int rangemin = 2;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		// Lowers rangemax to 8 for digit 1, which also sets sumMax to 8 × 9 = 72 instead of 81.
		rangemax--;
		int sumMin = rangemin*rangemin;
		int sumMax = rangemax*9;
		// For digit 1 this draws 1..4 and doubles it, giving 2, 4, 6 or 8. The second factor comes
		// from the same set, so true products lie between 4 and 64.
		int firstNum = Random.Range (rangemin/2, rangemax/2+1) * 2;
		int secondNum = Random.Range (1, 5) * 2;
		int sum = firstNum * secondNum + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		if(!neg) {
			sum = Mathf.Clamp (sum, sumMin, sumMax);
		}
		if(neg) {
			firstNum *= Random.value > 0.5f ? -1 : 1;
			secondNum *= Random.value > 0.5f ? -1 : 1;
			sum *= Random.value > 0.3f ? ((firstNum * secondNum) > 0 ? 1 : -1) : ((firstNum * secondNum) > 0 ? -1 : 1);
		}
		correctEquation = firstNum * secondNum == sum;
		questionLabel.text = firstNum.ToString () + " × " + secondNum.ToString () + " = " + sum.ToString ();
	}

	/// <summary>
	/// Computes a multiplication exactly as Multiply does, then prints it as "p ÷ y = x". The
	/// divisor y is 1..9 or its negative, so it is never zero, and a true statement always divides
	/// exactly.
	/// </summary>
	void Divide(int digit, int errMultiple = 1, bool neg = false) {
		if(neg) {
			correctEquation = Random.value > 0.3f;
		}
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int sumMin = rangemin*rangemin;
		int sumMax = rangemax*9;
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int secondNum = Random.Range (1, 10);
		int sum = firstNum * secondNum + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		if(!neg) {
			sum = Mathf.Clamp (sum, sumMin, sumMax);
		}
		if(neg) {
			firstNum *= Random.value > 0.5f ? -1 : 1;
			secondNum *= Random.value > 0.5f ? -1 : 1;
			sum *= Random.value > 0.3f ? ((firstNum * secondNum) > 0 ? 1 : -1) : ((firstNum * secondNum) > 0 ? -1 : 1);
		}
		correctEquation = firstNum * secondNum == sum;
		questionLabel.text = sum.ToString () + " ÷ " + secondNum.ToString () + " = " + firstNum.ToString ();
	}

	// digit: omcoming digit
	void MultDecimal(int digit, bool underOne = true, int errMultiple = 1, bool neg = false) {
		if(neg) {
			correctEquation = Random.value > 0.3f;
		}
		// Keeps at least one value in the 1..digit draw.
		if(digit < 1) {
			digit = 1;
		}
		// The whole factor is drawn from 1..digit and then replaced by its LCM with the paired
		// multiplier. That makes it a multiple of the multiplier, so the true product is a whole
		// number. Example: draw 3 and pick 125 (multiplier 8); lcm(3, 8) = 24, giving "24 × 0.125
		// = 3".
		int firstNum = Random.Range(1, digit+1);
		int decimalNum = 0;
		int index;
		if(underOne) {
			index = Random.Range(0, UnderOne.Length);
			decimalNum = UnderOne[index];
			firstNum = determineLCM(firstNum, UnderOneMult[index]);
		} else {
			index = Random.Range(0, OverOne.Length);
			decimalNum = OverOne[index];
			firstNum = determineLCM(firstNum, OverOneMult[index]);
		}
		// sum and decimalNum are stored multiplied by 1000. A correct product is therefore
		// always a multiple of 1000, and the displayed sum / 1000 is exact. Because errMultiple is
		// 1000 at every call site, a wrong answer also stays a multiple of 1000.
		int sum = firstNum * decimalNum + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		// An offset larger than the product would make the answer negative; mirroring it keeps the
		// unsigned answer positive before any sign is applied.
		if(sum < 0) {
			sum = -sum;
		}
		// A zero answer becomes a random whole number from 1 to 9, in thousandths. The check
		// further down still decides whether that value is correct.
		if(sum == 0) {
			sum = 1000 * Random.Range(1, 10);
		}
		if(neg) {
			firstNum *= Random.value > 0.5f ? -1 : 1;
			decimalNum *= Random.value > 0.5f ? -1 : 1;
			// Same sign scheme as Multiply: each factor is flipped at even odds, and the answer
			// matches the sign of the new product 70% of the time.
			sum *= Random.value > 0.3f ? ((firstNum * decimalNum) > 0 ? 1 : -1) : ((firstNum * decimalNum) > 0 ? -1 : 1);
		}
		correctEquation = firstNum * decimalNum == sum;
		questionLabel.text = firstNum.ToString () + " × " + divideByK(decimalNum) + " = " + (sum / 1000).ToString ();
	}

	/// <summary>
	/// Ignores setup's roll. It picks "&lt;" or "&gt;" at even odds and sets correctEquation by
	/// evaluating that comparison on MainGameController.A·x and MainGameController.B·y. Equal sides
	/// make both forms false. In signed mode each coefficient is negated at even odds before the
	/// comparison.
	/// </summary>
	void AlgebraCompare(int digit, bool neg = false) {
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int firstNum = Random.Range (rangemin, rangemax+1);
		int secondNum = Random.Range (rangemin, rangemax+1);
		if(neg) {
			firstNum *= Random.value > 0.5f ? -1 : 1;
			secondNum *= Random.value > 0.5f ? -1 : 1;
		}
		bool firstTerm = Random.value > 0.5f;
		correctEquation = firstTerm ? MainGameController.A * firstNum < MainGameController.B * secondNum : MainGameController.A * firstNum > MainGameController.B * secondNum;
		questionLabel.text = firstNum.ToString() + (firstTerm ? "a < " : "a > ") + secondNum.ToString() + 'b';
	}

	/// <summary>
	/// Builds "x + a = s" or "x + b = s", choosing MainGameController.A or MainGameController.B at
	/// even odds. Without neg, s is clamped to x's range plus that value.
	/// </summary>
	void AlgebraAdd(int digit, int errMultiple = 1, bool neg = false) {
		if(neg) {
			correctEquation = Random.value > 0.3f;
		}
		bool firstTerm = Random.value > 0.5f;
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int sumMin = rangemin + (firstTerm ? MainGameController.A : MainGameController.B);
		int sumMax = rangemax + (firstTerm ? MainGameController.A : MainGameController.B);
		int firstNum = Random.Range (rangemin, rangemax + 1);
		// In signed mode, x is negated at even odds before the sum is formed.
		if(neg && Random.value > 0.5f) {
			firstNum = -firstNum;
		}
		// In signed mode, the sum uses x 70% of the time and -x 30% of the time, on top of any
		// error offset, so a sign slip is a second source of wrong answers. Example: x = -4 with
		// value 6 gives 2 normally and 10 after the slip.
		int sum = (neg ? (Random.value > 0.3f ? firstNum : -firstNum) : firstNum) + (firstTerm ? MainGameController.A : MainGameController.B) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		if(!neg) {
			sum = Mathf.Clamp (sum, sumMin, sumMax);
		}
		// Taken from the displayed x, so clamps and sign slips are both reflected in the final
		// flag.
		correctEquation = firstNum + (firstTerm ? MainGameController.A : MainGameController.B) == sum;
		questionLabel.text = firstNum.ToString() + " + " + (firstTerm ? 'a' : 'b') + " = " + sum.ToString ();
	}

	/// <summary>
	/// Same arithmetic as AlgebraAdd, printed as "s - a = x"; that statement holds exactly when x +
	/// a = s.
	/// </summary>
	void AlgebraSub(int digit, int errMultiple = 1, bool neg = false) {
		if(neg) {
			correctEquation = Random.value > 0.3f;
		}
		bool firstTerm = Random.value > 0.5f;
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int sumMin = rangemin + (firstTerm ? MainGameController.A : MainGameController.B);
		int sumMax = rangemax + (firstTerm ? MainGameController.A : MainGameController.B);
		int firstNum = Random.Range (rangemin, rangemax + 1);
		if(neg && Random.value > 0.5f) {
			firstNum = -firstNum;
		}
		int sum = (neg ? (Random.value > 0.3f ? firstNum : -firstNum) : firstNum) + (firstTerm ? MainGameController.A : MainGameController.B) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		if(!neg) {
			sum = Mathf.Clamp (sum, sumMin, sumMax);
		}
		correctEquation = firstNum + (firstTerm ? MainGameController.A : MainGameController.B) == sum;
		questionLabel.text = sum.ToString() + " - " + (firstTerm ? 'a' : 'b') + " = " + firstNum.ToString ();
	}

	/// <summary>
	/// Builds "x × a = p" or "x × b = p" from x times the chosen MainGameController value plus any
	/// offset. Without neg, p is clamped to rangemin..rangemax times that value.
	/// </summary>
	void AlgebraMult(int digit, int errMultiple = 1, bool neg = false) {
		bool firstTerm = Random.value > 0.5f;
		if(neg) {
			correctEquation = Random.value > 0.3f;
		}
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int sumMin = rangemin * (firstTerm ? MainGameController.A : MainGameController.B);
		int sumMax = rangemax * (firstTerm ? MainGameController.A : MainGameController.B);
		int firstNum = Random.Range (rangemin, rangemax + 1);

		int sum = firstNum * (firstTerm ? MainGameController.A : MainGameController.B) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		if(!neg) {
			sum = Mathf.Clamp (sum, sumMin, sumMax);
		}
		// Only x can be negated here. The answer follows x's sign 70% of the time and takes the
		// opposite sign 30% of the time.
		if(neg) {
			firstNum *= Random.value > 0.5f ? -1 : 1;
			sum *= Random.value > 0.3f ? (firstNum > 0 ? 1 : -1) : (firstNum > 0 ? -1 : 1);
		}
		correctEquation = firstNum * (firstTerm ? MainGameController.A : MainGameController.B) == sum;
		questionLabel.text = firstNum.ToString () + " × " + (firstTerm ? 'a' : 'b') + " = " + sum.ToString ();
	}

	/// <summary>
	/// Same product as AlgebraMult, printed as "p ÷ a = x".
	/// </summary>
	void AlgebraDiv(int digit, int errMultiple = 1, bool neg = false) {
		bool firstTerm = Random.value > 0.5f;
		if(neg) {
			correctEquation = Random.value > 0.3f;
		}
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int sumMin = rangemin * (firstTerm ? MainGameController.A : MainGameController.B);
		int sumMax = rangemax * (firstTerm ? MainGameController.A : MainGameController.B);
		int firstNum = Random.Range (rangemin, rangemax + 1);
		
		int sum = firstNum * (firstTerm ? MainGameController.A : MainGameController.B) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		if(!neg) {
			sum = Mathf.Clamp (sum, sumMin, sumMax);
		}
		if(neg) {
			firstNum *= Random.value > 0.5f ? -1 : 1;
			sum *= Random.value > 0.3f ? (firstNum > 0 ? 1 : -1) : (firstNum > 0 ? -1 : 1);
		}
		correctEquation = firstNum * (firstTerm ? MainGameController.A : MainGameController.B) == sum;
		questionLabel.text = sum.ToString () + " ÷ " + (firstTerm ? 'a' : 'b') + " = " + firstNum.ToString ();
	}

	/// <summary>
	/// Builds "xa + yb = s" from MainGameController.A and MainGameController.B. bSingle fixes y at
	/// 1. Any coefficient equal to 1 is left out of the text, so 1·a + 1·b prints as "a + b".
	/// </summary>
	void AlgebraAddAlgebra(int digit, int errMultiple = 1, bool bSingle = false) {
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		// The clamp bounds are the coefficient bounds times (A + B); the flag is recomputed after
		// clamping.
		int sumMin = rangemin * (MainGameController.A + MainGameController.B);
		int sumMax = rangemax * (MainGameController.A + MainGameController.B);
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int secondNum = Random.Range (rangemin, rangemax + 1);
		if(bSingle) {
			secondNum = 1;
		}

		int sum = firstNum * MainGameController.A + secondNum * MainGameController.B + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		sum = Mathf.Clamp (sum, sumMin, sumMax);

		correctEquation = firstNum * MainGameController.A + secondNum * MainGameController.B == sum;
		questionLabel.text = (firstNum == 1 ? string.Empty : firstNum.ToString()) + "a + " + (secondNum == 1 ? string.Empty : secondNum.ToString()) + "b = " + sum.ToString ();
	}

	/// <summary>
	/// Same as AlgebraAddAlgebra with subtraction.
	/// </summary>
	void AlgebraSubAlgebra(int digit, int errMultiple = 1, bool bSingle = false) {
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		// The bounds pair the smallest x with the largest y, and the reverse, so for digit 1 they
		// are A - 9B and 9A - B.
		int sumMin = rangemin * MainGameController.A - rangemax * MainGameController.B;
		int sumMax = rangemax * MainGameController.A - rangemin * MainGameController.B;
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int secondNum = Random.Range (rangemin, rangemax + 1);
		if(bSingle) {
			secondNum = 1;
		}

		int sum = firstNum * MainGameController.A - secondNum * MainGameController.B + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		sum = Mathf.Clamp (sum, sumMin, sumMax);
		
		correctEquation = firstNum * MainGameController.A - secondNum * MainGameController.B == sum;
		questionLabel.text = (firstNum == 1 ? string.Empty : firstNum.ToString()) + "a - " + (secondNum == 1 ? string.Empty : secondNum.ToString()) + "b = " + sum.ToString ();
	}

	/// <summary>
	/// The answer is x·A·y·B. For digit 1 the clamp runs from A·B to 81·A·B, because both
	/// coefficient bounds are squared.
	/// </summary>
	void AlgebraMultAlgebra(int digit, int errMultiple = 2, bool bSingle = false) {
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int sumMin = rangemin * rangemin * (MainGameController.A * MainGameController.B);
		int sumMax = rangemax * rangemax * (MainGameController.A * MainGameController.B);
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int secondNum = Random.Range (rangemin, rangemax + 1);
		if(bSingle) {
			secondNum = 1;
		}

		int sum = firstNum * MainGameController.A * secondNum * MainGameController.B + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		sum = Mathf.Clamp (sum, sumMin, sumMax);
		
		correctEquation = firstNum * MainGameController.A * secondNum * MainGameController.B == sum;
		questionLabel.text = (firstNum == 1 ? string.Empty : firstNum.ToString()) + "a × " + (secondNum == 1 ? string.Empty : secondNum.ToString()) + "b = " + sum.ToString ();
	}

	/// <summary>
	/// Builds "xa ÷ yb = q" or "xb ÷ ya = q", choosing the numerator's coefficient so that the
	/// division comes out whole.
	/// </summary>
	void AlgebraDivAlgebra(int digit, int errMultiple = 2, bool bSingle = false) {
		bool firstTerm = Random.value > 0.5f;	// true == first is variable a
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		// secondNum is the divisor's coefficient; bSingle fixes it at 1.
		int secondNum = Random.Range (rangemin, rangemax + 1);
		if(bSingle) {
			secondNum = 1;
		}
		// divisor's LCM
		int firstNum = determineLCM((firstTerm ? MainGameController.A : MainGameController.B), secondNum * (firstTerm ? MainGameController.B : MainGameController.A));
		// get multiple of firstNum
		firstNum = firstNum / (firstTerm ? MainGameController.A : MainGameController.B) * Random.Range(1, 4);

		// correctEquation is not reassigned, so setup's roll decides and the offset is added only
		// when it is false. There is no clamp, so a wrong answer may be zero or negative.
		int sum = firstNum * (firstTerm ? MainGameController.A : MainGameController.B) / (secondNum * (firstTerm ? MainGameController.B : MainGameController.A)) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		
		// firstTerm puts a in the numerator and b in the divisor, or the reverse.
		if(firstTerm) {
			questionLabel.text = (firstNum == 1 ? string.Empty : firstNum.ToString()) + "a ÷ " + (secondNum == 1 ? string.Empty : secondNum.ToString()) + "b = " + sum.ToString ();
		} else {
			questionLabel.text = (firstNum == 1 ? string.Empty : firstNum.ToString()) + "b ÷ " + (secondNum == 1 ? string.Empty : secondNum.ToString()) + "a = " + sum.ToString ();
		}
	}

	/// <summary>
	/// Builds "x^p + y^q = s" with exponents shown in [sup] tags; the pattern is shared with
	/// PowerSub and PowerMult.
	/// </summary>
	void PowerAdd(int digit, int errMultiple = 1, bool neg = false, int powerMin = 1, int powerMax = 4, bool singlePower = false) {
		// correct equation
		if(neg) {
			correctEquation = Random.value > 0.3f;
		}

		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int firstNum = Random.Range (rangemin, rangemax + 1);
		// Exponents come from powerMin..powerMax-1 because the upper bound is excluded, so the
		// defaults give 1, 2 or 3.
		int firstPow = Random.Range(powerMin, powerMax);
		int secondNum = Random.Range (rangemin, rangemax + 1);
		int secondPow = Random.Range(powerMin, powerMax);
		// singlePower fixes the second exponent at 1 and leaves its superscript out of the text.
		if(singlePower) {
			secondPow = 1;
		}

		if(neg && Random.value > 0.5f) {
			firstNum = -firstNum;
		}
		if(neg && Random.value > 0.5f) {
			secondNum = -secondNum;
		}

		// In signed mode each base is flipped again 30% of the time inside the sum only. The check
		// below uses the bases as displayed, so any flip that changes a term makes the equation
		// false even without an offset.
		int sum = mathlib.power((neg ? (Random.value > 0.3f ? firstNum : -firstNum) : firstNum), firstPow) + mathlib.power((neg ? (Random.value > 0.3f ? secondNum : -secondNum) : secondNum), secondPow) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		if(!neg) {
			// Without neg only a floor built from rangemin is applied and no upper bound. The flag
			// is recomputed next, so a floored value that equals the true sum counts as correct.
			sum = Mathf.Max (2 * mathlib.power(rangemin, 2), sum);
		}

		correctEquation = mathlib.power(firstNum, firstPow) + mathlib.power(secondNum, secondPow) == sum;
		// The first base prints as a bare number, while the second goes through
		// mathlib.bracketNegative.
		questionLabel.text = firstNum.ToString() + " [sup]" + firstPow.ToString() + "[/sup] + " + mathlib.bracketNegative(secondNum) + (singlePower ? " = " : " [sup]" + secondPow.ToString() + "[/sup] = ") + sum.ToString ();
	}

	/// <summary>
	/// Builds a power subtraction. Without neg the operands are ordered so the shown answer is
	/// never negative.
	/// </summary>
	void PowerSub(int digit, int errMultiple = 1, bool neg = false, int powerMin = 1, int powerMax = 4, bool singlePower = false) {
		// correct equation
		if(neg) {
			correctEquation = Random.value > 0.3f;
		}
		
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int firstPow = Random.Range(powerMin, powerMax);
		int secondNum = Random.Range (rangemin, rangemax + 1);
		int secondPow = Random.Range(powerMin, powerMax);
		if(singlePower) {
			secondPow = 1;
		}
		if(neg && Random.value > 0.5f) {
			firstNum = -firstNum;
		}
		if(neg && Random.value > 0.5f) {
			secondNum = -secondNum;
		}

		// bPositive stays true in signed mode, so the check and the text keep the
		// first-minus-second order there.
		int sum = 0;
		bool bPositive = true;

		// become negative
		if(neg) {
			sum = mathlib.power((Random.value > 0.3f ? firstNum : -firstNum), firstPow) - mathlib.power((Random.value > 0.3f ? secondNum : -secondNum), secondPow) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		} else {
			// If the first term is smaller, the sum is computed as second minus first, and the
			// text below swaps the operands to match.
			bPositive = mathlib.power(firstNum, firstPow) >= mathlib.power(secondNum, secondPow);
			if(bPositive) {
				sum = mathlib.power(firstNum, firstPow) - mathlib.power(secondNum, secondPow) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
			} else {
				sum = mathlib.power(secondNum, secondPow) - mathlib.power(firstNum, firstPow) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
			}
		}
		if(!neg) {
			// Floors a wrong answer at 0 so it matches the non-negative display.
			sum = Mathf.Max (0, sum);
		}
		
		// The check follows the order that was chosen: first - second in signed mode or when
		// bPositive is true, otherwise second - first.
		correctEquation = neg || bPositive ? mathlib.power(firstNum, firstPow) - mathlib.power(secondNum, secondPow) == sum : -mathlib.power(firstNum, firstPow) + mathlib.power(secondNum, secondPow) == sum;
		questionLabel.text = neg || bPositive ? firstNum.ToString() + " [sup]" + firstPow.ToString() + "[/sup] - " + mathlib.bracketNegative(secondNum) + (singlePower ? " = " : " [sup]" + secondPow.ToString() + "[/sup] = ") + sum.ToString () : secondNum.ToString() + (singlePower ? " - " : " [sup]" + secondPow.ToString() + "[/sup] - ") + firstNum.ToString () + " [sup]" + firstPow.ToString() + "[/sup] = " + sum.ToString ();
	}

	/// <summary>
	/// Power-term product built like PowerAdd. Without neg the floor comes from
	/// mathlib.power(rangemin, 4), and signed mode applies the same 30% base flips inside the
	/// product.
	/// </summary>
	void PowerMult(int digit, int errMultiple = 2, bool neg = false, int powerMin = 1, int powerMax = 4, bool singlePower = false) {
		// correct equation
		if(neg) {
			correctEquation = Random.value > 0.3f;
		}
		
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int firstPow = Random.Range(powerMin, powerMax);
		int secondNum = Random.Range (rangemin, rangemax + 1);
		int secondPow = Random.Range(powerMin, powerMax);
		if(singlePower) {
			secondPow = 1;
		}
		if(neg && Random.value > 0.5f) {
			firstNum = -firstNum;
		}
		if(neg && Random.value > 0.5f) {
			secondNum = -secondNum;
		}

		int sum = mathlib.power((neg ? (Random.value > 0.3f ? firstNum : -firstNum) : firstNum), firstPow) * mathlib.power((neg ? (Random.value > 0.3f ? secondNum : -secondNum) : secondNum), secondPow) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		if(!neg) {
			sum = Mathf.Max (mathlib.power(rangemin, 4), sum);
		}
		
		correctEquation = mathlib.power(firstNum, firstPow) * mathlib.power(secondNum, secondPow) == sum;
		questionLabel.text = firstNum.ToString() + " [sup]" + firstPow.ToString() + "[/sup] × " + mathlib.bracketNegative(secondNum) + (singlePower ? " = " : " [sup]" + secondPow.ToString() + "[/sup] = ") + sum.ToString ();
	}

	/// <summary>
	/// Builds a power-term division. Only firstNum scales with digit, while secondNum is always a
	/// single digit from 1 to 9 or its negative.
	/// </summary>
	void PowerDiv(int digit, int errMultiple = 2, bool neg = false, int powerMin = 1, int powerMax = 4) {
		// correct equation
		if(neg) {
			correctEquation = Random.value > 0.3f;
		}
		
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int firstPow = Random.Range(powerMin, powerMax);
		int secondNum = Random.Range (1, 10);
		if(neg && Random.value > 0.5f) {
			firstNum = -firstNum;
		}
		if(neg && Random.value > 0.5f) {
			secondNum = -secondNum;
		}

		// The true dividend is the power term times secondNum. Signed mode may flip either factor
		// inside this product only, so the displayed check can fail.
		int sum = mathlib.power((neg ? (Random.value > 0.3f ? firstNum : -firstNum) : firstNum), firstPow) * (neg ? (Random.value > 0.3f ? secondNum : -secondNum) : secondNum) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		if(!neg) {
			sum = Mathf.Max (mathlib.power(rangemin, 2), sum);
		}
		
		correctEquation = mathlib.power(firstNum, firstPow) * secondNum == sum;
		// Both forms state the same relation, picked at even odds. The dividend is divided either
		// by the power term to give secondNum, or by secondNum to give the power term.
		if(Random.value > 0.5f) {
			questionLabel.text = sum.ToString () + " ÷ " + mathlib.bracketNegative(firstNum) + " [sup]" + firstPow.ToString() + "[/sup] = " + secondNum.ToString();
		} else {
			questionLabel.text = sum.ToString () + " ÷ " + secondNum.ToString() + " = " + firstNum.ToString () + " [sup]" + firstPow.ToString() + "[/sup]";
		}
	}

	/// <summary>
	/// Like PowerAdd, but the second base is MainGameController.A or MainGameController.B and
	/// prints as the letter A or B. Here singlePower fixes the first exponent rather than the
	/// second.
	/// </summary>
	void AlgebraPowerAdd(int digit, int errMultiple = 1, bool neg = false, int powerMin = 1, int powerMax = 4, bool singlePower = false) {
		bool firstTerm = Random.value > 0.5f;

		// correct equation
		if(neg) {
			correctEquation = Random.value > 0.3f;
		}
		
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int firstPow = Random.Range(powerMin, powerMax);
		if(singlePower) {
			firstPow = 1;
		}
		int secondNum = (firstTerm ? MainGameController.A : MainGameController.B);
		int secondPow = Random.Range(powerMin, powerMax);
		if(neg && Random.value > 0.5f) {
			firstNum = -firstNum;
		}
		
		// In signed mode, x and the chosen A or B value may each be flipped 30% of the time inside
		// the sum. The check uses the unflipped values.
		int sum = mathlib.power((neg ? (Random.value > 0.3f ? firstNum : -firstNum) : firstNum), firstPow) + mathlib.power((neg ? (Random.value > 0.3f ? secondNum : -secondNum) : secondNum), secondPow) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		if(!neg) {
			sum = Mathf.Max (2 * mathlib.power(rangemin, 2), sum);
		}

		correctEquation = mathlib.power(firstNum, firstPow) + mathlib.power(secondNum, secondPow) == sum;
		questionLabel.text = firstNum.ToString() + (singlePower ? " + " : " [sup]" + firstPow.ToString() + "[/sup] + ") + (firstTerm ? 'A' : 'B') + " [sup]" + secondPow.ToString() + "[/sup] = " + sum.ToString ();
	}

	/// <summary>
	/// Subtraction form of AlgebraPowerAdd. Without neg it uses the same bPositive ordering as
	/// PowerSub, so the answer stays at or above 0.
	/// </summary>
	void AlgebraPowerSub(int digit, int errMultiple = 1, bool neg = false, int powerMin = 1, int powerMax = 4, bool singlePower = false) {
		bool firstTerm = Random.value > 0.5f;
		
		// correct equation
		if(neg) {
			correctEquation = Random.value > 0.3f;
		}
		
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int firstPow = Random.Range(powerMin, powerMax);
		int secondNum = (firstTerm ? MainGameController.A : MainGameController.B);
		int secondPow = Random.Range(powerMin, powerMax);
		// singlePower fixes the first exponent at 1 here, so the first number prints without a
		// superscript.
		if(singlePower) {
			firstPow = 1;
		}
		if(neg && Random.value > 0.5f) {
			firstNum = -firstNum;
		}
		
		int sum = 0;
		bool bPositive = true;
		
		// become negative
		if(neg) {
			sum = mathlib.power((Random.value > 0.3f ? firstNum : -firstNum), firstPow) - mathlib.power((Random.value > 0.3f ? secondNum : -secondNum), secondPow) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		} else {
			bPositive = mathlib.power(firstNum, firstPow) >= mathlib.power(secondNum, secondPow);
			if(bPositive) {
				sum = mathlib.power(firstNum, firstPow) - mathlib.power(secondNum, secondPow) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
			} else {
				sum = mathlib.power(secondNum, secondPow) - mathlib.power(firstNum, firstPow) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
			}
		}
		if(!neg) {
			sum = Mathf.Max (0, sum);
		}
		
		correctEquation = neg || bPositive ? mathlib.power(firstNum, firstPow) - mathlib.power(secondNum, secondPow) == sum : -mathlib.power(firstNum, firstPow) + mathlib.power(secondNum, secondPow) == sum;
		// When the letter term is larger, it is printed first, and the number is wrapped by
		// mathlib.bracketNegative.
		questionLabel.text = neg || bPositive ? firstNum.ToString() + (singlePower ? " - " : " [sup]" + firstPow.ToString() + "[/sup] - ") + (firstTerm ? 'A' : 'B') + " [sup]" + secondPow.ToString() + "[/sup] = " + sum.ToString () : (firstTerm ? 'A' : 'B') + " [sup]" + secondPow.ToString() + "[/sup] - " + mathlib.bracketNegative(firstNum) + (singlePower ? " = " : " [sup]" + firstPow.ToString() + "[/sup] = ") + sum.ToString ();
	}

	/// <summary>
	/// Product form of AlgebraPowerAdd. It prints lowercase a or b, and the flag is recomputed from
	/// the unflipped values.
	/// </summary>
	void AlgebraPowerMult(int digit, int errMultiple = 2, bool neg = false, int powerMin = 1, int powerMax = 4, bool singlePower = false) {
		bool firstTerm = Random.value > 0.5f;
		
		// correct equation
		if(neg) {
			correctEquation = Random.value > 0.3f;
		}
		
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int firstPow = Random.Range(powerMin, powerMax);
		int secondNum = (firstTerm ? MainGameController.A : MainGameController.B);
		int secondPow = Random.Range(powerMin, powerMax);
		if(singlePower) {
			firstPow = 1;
		}
		if(neg && Random.value > 0.5f) {
			firstNum = -firstNum;
		}
		
		int sum = mathlib.power((neg ? (Random.value > 0.3f ? firstNum : -firstNum) : firstNum), firstPow) * mathlib.power((neg ? (Random.value > 0.3f ? secondNum : -secondNum) : secondNum), secondPow) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		if(!neg) {
			sum = Mathf.Max (mathlib.power(rangemin, 4), sum);
		}
		
		correctEquation = mathlib.power(firstNum, firstPow) * mathlib.power(secondNum, secondPow) == sum;
		questionLabel.text = firstNum.ToString () + (singlePower ? " × " : " [sup]" + firstPow.ToString() + "[/sup] × ") + (firstTerm ? 'a' : 'b') + " [sup]" + secondPow.ToString() + "[/sup] = " + sum.ToString ();
	}

	/// <summary>
	/// Division form. The dividend is x's power term times MainGameController.A or B, shown either
	/// divided by the power term (giving the letter) or divided by the letter (giving the power
	/// term).
	/// </summary>
	void AlgebraPowerDiv(int digit, int errMultiple = 2, bool neg = false, int powerMin = 1, int powerMax = 4) {
		bool firstTerm = Random.value > 0.5f;
		
		// correct equation
		if(neg) {
			correctEquation = Random.value > 0.3f;
		}
		
		int rangemin = 1;
		int rangemax = 0;
		for(int i=0; i<digit; i++) {
			rangemax = rangemax*10 + 9;
		}
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int firstPow = Random.Range(powerMin, powerMax);
		int secondNum = (firstTerm ? MainGameController.A : MainGameController.B);
		if(neg && Random.value > 0.5f) {
			firstNum = -firstNum;
		}
		
		
		int sum = mathlib.power((neg ? (Random.value > 0.3f ? firstNum : -firstNum) : firstNum), firstPow) * (neg ? (Random.value > 0.3f ? secondNum : -secondNum) : secondNum) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		if(!neg) {
			sum = Mathf.Max (mathlib.power(rangemin, 2), sum);
		}
		
		correctEquation = mathlib.power(firstNum, firstPow) * secondNum == sum;
		if(Random.value > 0.5f) {
			questionLabel.text = sum.ToString () + " ÷ " + firstNum.ToString () + " [sup]" + firstPow.ToString() + "[/sup] = " + (firstTerm ? 'a' : 'b');
		} else {
			questionLabel.text = sum.ToString () + " ÷ " + (firstTerm ? 'a' : 'b') + " = " + firstNum.ToString () + " [sup]" + firstPow.ToString() + "[/sup]";
		}
	}

	/// <summary>
	/// Builds "xa^p + yb^q = s", putting a first or b first at even odds.
	/// </summary>
	void AlgebraPowerAddAlgebra(int digit, int errMultiple = 1, int powerMin = 1, int powerMax = 4, bool singlePower = false) {
		bool firstTerm = Random.value > 0.5f;

		int rangemin = 1;
		int rangemax = 0;
		// digit 0 sets rangemax to 1, so both coefficients are 1 and are left out of the text. Any
		// other digit uses the nines bound.
		if(digit == 0) {
			rangemax = 1;
		} else {
			for(int i=0; i<digit; i++) {
				rangemax = rangemax*10 + 9;
			}
		}
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int firstPow = Random.Range(powerMin, powerMax);
		int secondNum = Random.Range(rangemin, rangemax+1);
		int secondPow = Random.Range(powerMin, powerMax);
		if(singlePower) {
			secondPow = 1;
		}

		// correctEquation is not reassigned and there is no clamp, so setup's roll stands and a
		// wrong answer may be any integer.
		int sum = firstNum * mathlib.power((firstTerm ? MainGameController.A : MainGameController.B), firstPow) + secondNum * mathlib.power((firstTerm ? MainGameController.B : MainGameController.A), secondPow) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		
		questionLabel.text = (firstNum == 1 ? string.Empty : firstNum.ToString()) + (firstTerm ? 'a' : 'b') + " [sup]" + firstPow.ToString() + "[/sup] + " + (secondNum == 1 ? string.Empty : secondNum.ToString()) + (firstTerm ? 'b' : 'a') + (singlePower ? " = " : " [sup]" + secondPow.ToString() + "[/sup] = ") + sum.ToString ();
	}

	/// <summary>
	/// Subtraction counterpart of AlgebraPowerAddAlgebra. The same coefficient, variable and flag
	/// rules apply, so setup's roll stands.
	/// </summary>
	void AlgebraPowerSubAlgebra(int digit, int errMultiple = 1, int powerMin = 1, int powerMax = 4, bool singlePower = false) {
		bool firstTerm = Random.value > 0.5f;
		
		int rangemin = 1;
		int rangemax = 0;
		if(digit == 0) {
			rangemax = 1;
		} else {
			for(int i=0; i<digit; i++) {
				rangemax = rangemax*10 + 9;
			}
		}
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int firstPow = Random.Range(powerMin, powerMax);
		int secondNum = Random.Range(rangemin, rangemax+1);
		int secondPow = Random.Range(powerMin, powerMax);
		if(singlePower) {
			secondPow = 1;
		}
		
		int sum = firstNum * mathlib.power((firstTerm ? MainGameController.A : MainGameController.B), firstPow) - secondNum * mathlib.power((firstTerm ? MainGameController.B : MainGameController.A), secondPow) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		
		questionLabel.text = (firstNum == 1 ? string.Empty : firstNum.ToString()) + (firstTerm ? 'a' : 'b') + " [sup]" + firstPow.ToString() + "[/sup] - " + (secondNum == 1 ? string.Empty : secondNum.ToString()) + (firstTerm ? 'b' : 'a') + (singlePower ? " = " : " [sup]" + secondPow.ToString() + "[/sup] = ") + sum.ToString ();
	}

	/// <summary>
	/// Product counterpart of AlgebraPowerAddAlgebra; setup's roll is again final.
	/// </summary>
	void AlgebraPowerMultAlgebra(int digit, int errMultiple = 2, int powerMin = 1, int powerMax = 4, bool singlePower = false) {
		bool firstTerm = Random.value > 0.5f;
		
		int rangemin = 1;
		int rangemax = 0;
		if(digit == 0) {
			rangemax = 1;
		} else {
			for(int i=0; i<digit; i++) {
				rangemax = rangemax*10 + 9;
			}
		}
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int firstPow = Random.Range(powerMin, powerMax);
		int secondNum = Random.Range(rangemin, rangemax+1);
		int secondPow = Random.Range(powerMin, powerMax);
		if(singlePower) {
			secondPow = 1;
		}

		int sum = firstNum * mathlib.power((firstTerm ? MainGameController.A : MainGameController.B), firstPow) * secondNum * mathlib.power((firstTerm ? MainGameController.B : MainGameController.A), secondPow) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		
		questionLabel.text = (firstNum == 1 ? string.Empty : firstNum.ToString()) + (firstTerm ? 'a' : 'b') + " [sup]" + firstPow.ToString() + "[/sup] × " + (secondNum == 1 ? string.Empty : secondNum.ToString()) + (firstTerm ? 'b' : 'a') + (singlePower ? " = " : " [sup]" + secondPow.ToString() + "[/sup] = ") + sum.ToString();
	}

	/// <summary>
	/// Builds a dividend from x times the first letter's power term times y times the other letter.
	/// It prints either dividend ÷ (x-term) = y-term or dividend ÷ (y-term) = x-term, at even odds.
	/// setup's roll stands.
	/// </summary>
	void AlgebraPowerDivAlgebra(int digit, int errMultiple = 2, int powerMin = 1, int powerMax = 4) {
		bool firstTerm = Random.value > 0.5f;
		
		int rangemin = 1;
		int rangemax = 0;
		if(digit == 0) {
			rangemax = 1;
		} else {
			for(int i=0; i<digit; i++) {
				rangemax = rangemax*10 + 9;
			}
		}
		int firstNum = Random.Range (rangemin, rangemax + 1);
		int firstPow = Random.Range(powerMin, powerMax);
		int secondNum = Random.Range(rangemin, rangemax+1);

		int sum = firstNum * mathlib.power((firstTerm ? MainGameController.A : MainGameController.B), firstPow) * secondNum * (firstTerm ? MainGameController.B : MainGameController.A) + (correctEquation ? 0 : ((Random.value>0.5f ? -errMultiple : errMultiple) * Random.Range(1, error+1)));
		
		if(Random.value > 0.5f) {
			questionLabel.text = sum.ToString () + " ÷ " + (firstNum == 1 ? string.Empty : firstNum.ToString()) + (firstTerm ? 'a' : 'b') + " [sup]" + firstPow.ToString() + "[/sup] = " + (secondNum == 1 ? string.Empty : secondNum.ToString()) + (firstTerm ? 'b' : 'a');
		} else {
			questionLabel.text = sum.ToString () + " ÷ " + (secondNum == 1 ? string.Empty : secondNum.ToString()) + (firstTerm ? 'b' : 'a') + " = " + (firstNum == 1 ? string.Empty : firstNum.ToString()) + (firstTerm ? 'a' : 'b') + " [sup]" + firstPow.ToString() + "[/sup]";
		}
	}

	/// <summary>
	/// Tries multiples of the larger argument until one is divisible by the smaller. Example: (3,
	/// 8) tries 8, 16, 24 and returns 24. For a smaller argument of 1 or more, a match is found by
	/// i = smaller at the latest, so the final return is reached only when it is below 1.
	/// </summary>
	int determineLCM(int a, int b) {
		int lcm_base;
		int lcm_small;
		if(a > b) {
			lcm_base = a;
			lcm_small = b;
		} else {
			lcm_base = b;
			lcm_small = a;
		}
		for(int i=1; i<=lcm_small; i++) {
			if(lcm_base * i % lcm_small == 0) {
				return i * lcm_base;
			}
		}
		return lcm_small;
	}

	/// <summary>
	/// Formats a thousandths value as a decimal string without trailing zeros: 125 gives "0.125",
	/// 1250 gives "1.25", 2000 gives "2" and -375 gives "-0.375".
	/// </summary>
	string divideByK(int num) {
		// Guard
		if(num == 0) {
			return "0";
		}

		// parse negative
		bool bNegative = num < 0;
		if(bNegative) {
			num = -num;
		}
		// get 4th digit
		string text = num.ToString().PadLeft(4, '0');
		text = text.Substring(0, text.Length-3) + '.' + text.Substring(text.Length-3);
		// Strips trailing zeros and then the point itself. Once the point is gone, IndexOf returns
		// -1 and the loop stops, so zeros in the whole part are kept: 10000 goes "10.000", "10.",
		// "10".
		while(text.IndexOf('.') > 0 && (text[text.Length-1] == '0' || text[text.Length-1] == '.')) {
			text = text.Remove(text.Length-1);
		}
		if(bNegative) {
			text = "-" + text;
		}

		return text;
	}

	/// <summary>
	/// Upper bound, set by setup, on how many errMultiple steps a wrong answer is moved; each
	/// offset uses a value in 1..error.
	/// </summary>
	int error;
}
