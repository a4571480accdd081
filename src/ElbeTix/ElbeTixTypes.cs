/*
 * Declares the callback delegates and plain data structs the game exchanges with its server layer.
 * Every callback passes an error string first, then its result. The structs only hold fields, with
 * no behaviour besides Reward's constructors.
 */
using UnityEngine;

namespace ElbeTix
{
	public delegate void ZallaDexProfileCallback(string error, string message);
	public delegate void ZallaDexLootCallback(string error, string message, Reward reward);
	public delegate void ZallaDexFbInviteCallback(string error, string[] friendIDs);
	public delegate void ZallaDexPictureCallback(string error, Texture2D picture);

	/// <summary>
	/// A server reward "type,enum,amount"; rewardType -1 means none.
	/// </summary>
	public struct Reward
	{
		public int rewardType;
		public int rewardEnum;
		public int amount;

		/// <summary>
		/// A reward of the given type with enum and amount zero.
		/// </summary>
		public Reward(int type)
		{
			rewardType = type;
			rewardEnum = 0;
			amount = 0;
		}

		/// <summary>
		/// C# requires a struct constructor to assign every field, which is why the one-argument
		/// form sets rewardEnum and amount to zero.
		/// </summary>
		public Reward(int type, int rewardEnum, int amount)
		{
			rewardType = type;
			this.rewardEnum = rewardEnum;
			this.amount = amount;
		}
	}

	public struct Mail
	{
		public int mid;
		public string sender;
		public int senderID;
		public string subject;
		public string message;
		public bool isRead;
		public bool isCollected;
		public string date;
		public Reward reward;
	}

	public struct QnA
	{
		public string message;
		public bool isQuery;
	}

	public struct ExtraLevel
	{
		public string levelID;
		public string levelData;
		public float remainingSeconds;
		public int taken;
	}

	public struct Ranking
	{
		public int rank;
		public string nick;
		public int score;
		public bool isMe;
	}

	public struct PlayerInfo
	{
		public string pid;
		public string nick;
		public string googleID;
		public string fbID;
		public int checkinRow;
		public int checkinTotal;
		public int friendCount;
		public int nextCheckin;
		public bool canCheckin;
	}
}
