/// <summary>
/// One level as read from the level JSON by LevelDataController.getLevel.
/// </summary>
public class LevelData {
	/// <summary>
	/// Plain public fields with no logic; each instance holds one level.
	/// </summary>
	public string levelName;
	public string subLvlName;
	public int energy;
	public int xp;
	public int coin;
	public int score;
	public float penalty;
	public float timeLimit;
	public float scoringTime;
	public int star1, star2, star3;
	public int starEarned;
	public int questionCount;
	public int mode; // 1, 2 or 3
	public float comboTime;
	/// <summary>
	/// questions and bonusQuestions hold qType entries, while questionCount and bonusQuestionCount
	/// are stored separately from the array lengths.
	/// </summary>
	public qType[] questions;
	public int bonusQuestionCount;
	public qType[] bonusQuestions;
}

public class qType {
	/// <summary>
	/// One entry of a level's question list: a questionType with a rate and an error value, all
	/// public fields for the JSON reader.
	/// </summary>
	public questionType type;
	public float rate;
	public int error;
}

/// <summary>
/// Names match the "type" strings of the level JSON (parsed with Enum.Parse).
/// </summary>
public enum questionType {
	/// <summary>
	/// Enum.Parse matches member names, case-sensitively unless told otherwise, so renaming a
	/// member breaks any level JSON that uses the old name; reordering only changes the underlying
	/// numbers.
	/// </summary>
	AddOne, AddTen, AddTenB, AddHundred, AddHundredB, SubOne,
	SubTen, SubTenB, SubHundred, SubHundredB, MultOne, MultOneB,
	MultOneEven, MultOneOdd, MultTen, MultTenB, MultHundred, MultDecimal,
	MultDecimalB, DivOne, DivTen, DivHundred, DivOneB, DivTenB,
	DivHundredB, MultOneNeg, MultOneBNeg, MultOneEvenNeg, MultOneOddNeg, MultTenNeg,
	MultTenBNeg, MultDecimalNeg, MultDecimalBNeg, DivOneNeg, DivTenNeg, DivOneBNeg,
	DivTenBNeg, AlgebraCompareOne, AlgebraCompareOneNeg, AlgebraCompareTen, AlgebraCompareTenNeg, AlgebraAddOne,
	AlgebraSubOne, AlgebraMultOne, AlgebraDivOne, AlgebraAddTen, AlgebraSubTen, AlgebraMultTen,
	AlgebraDivTen, AlgebraAddOneNeg, AlgebraSubOneNeg, AlgebraMultOneNeg, AlgebraDivOneNeg, AlgebraAddTenNeg,
	AlgebraSubTenNeg, AlgebraMultTenNeg, AlgebraDivTenNeg, AlgebraAddAlgebraOne, AlgebraSubAlgebraOne, AlgebraMultAlgebraOne,
	AlgebraDivAlgebraOne, AlgebraAddAlgebraTen, AlgebraSubAlgebraTen, AlgebraMultAlgebraTen, AlgebraDivAlgebraTen, AlgebraAddAlgebraOneB,
	AlgebraSubAlgebraOneB, AlgebraMultAlgebraOneB, AlgebraDivAlgebraOneB, AlgebraAddAlgebraTenB, AlgebraSubAlgebraTenB, AlgebraMultAlgebraTenB,
	AlgebraDivAlgebraTenB, PowerAddOne, PowerAddTen, PowerSubOne, PowerSubTen, PowerMultOne,
	PowerMultTen, PowerDivOne, PowerDivTen, PowerAddOneB, PowerAddTenB, PowerSubOneB,
	PowerSubTenB, PowerMultOneB, PowerMultTenB, PowerAddOneNeg, PowerAddTenNeg, PowerSubOneNeg,
	PowerSubTenNeg, PowerMultOneNeg, PowerMultTenNeg, PowerDivOneNeg, PowerDivTenNeg, AlgebraPowerAddOne,
	AlgebraPowerAddTen, AlgebraPowerSubOne, AlgebraPowerSubTen, AlgebraPowerMultOne, AlgebraPowerMultTen, AlgebraPowerDivOne,
	AlgebraPowerDivTen, AlgebraPowerAddOneB, AlgebraPowerAddTenB, AlgebraPowerSubOneB, AlgebraPowerSubTenB, AlgebraPowerMultOneB,
	AlgebraPowerMultTenB, AlgebraPowerAddAlgebra, AlgebraPowerSubAlgebra, AlgebraPowerMultAlgebra, AlgebraPowerDivAlgebra, AlgebraPowerAddAlgebraOne,
	AlgebraPowerSubAlgebraOne, AlgebraPowerMultAlgebraOne, AlgebraPowerDivAlgebraOne, AlgebraPowerAddAlgebraB, AlgebraPowerSubAlgebraB, AlgebraPowerMultAlgebraB,
	AlgebraPowerAddAlgebraOneB, AlgebraPowerSubAlgebraOneB, AlgebraPowerMultAlgebraOneB
}
