// Stands in for the game server's daily bonus, chat and mini-game extensions (part of the game server stand-in):
// the daily bonus handed to it is pushed once the user is in the lobby and collected for the prize handed to it;
// chat messages handed to it go to a room's users; mini-game answers are kept for the caller to read.
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace GameServer
{
	public partial class Server
	{
		// The user's daily bonus ("day", "days", "wheel"), pushed as "dailyBonus" after lobby.clientready until collected.
		public ISFSObject DailyBonus;
		// The prize that "dailyBonus.collect" answers.
		public int DailyBonusPrize;
		// The answers of "minigame.answer", in order.
		public readonly List<int> MiniGameAnswers = new List<int>();

		// Adds these extensions to the zone's handler (after UseLobbyZone).
		public void UseLobbyExtensions()
		{
			Action<SfsUser, string, ISFSObject> other = OnExtension;
			OnExtension = (user, cmd, p) =>
			{
				if (other != null) other(user, cmd, p);
				if (cmd == "lobby.clientready" && DailyBonus != null)
				{
					Push(user, "dailyBonus", DailyBonus);
				}
				else if (cmd == "dailyBonus.collect")
				{
					DailyBonus = null;
					var answer = new SFSObject();
					answer.PutInt("prize", DailyBonusPrize);
					Push(user, cmd, answer);
				}
				else if (cmd == "minigame.answer")
				{
					MiniGameAnswers.Add(p.GetInt("answer"));
				}
			};
		}

		// Sends a chat message ("chat.message": "t" type, "l" language, "u" sender, "m" text) to the room's users.
		public void Chat(string roomName, int type, string locale, string sender, string text)
		{
			var message = new SFSObject();
			message.PutInt("t", type);
			message.PutUtfString("l", locale);
			message.PutUtfString("u", sender);
			message.PutUtfString("m", text);
			lock (sync)
			{
				SfsRoom room = rooms.Find(r => r.Name == roomName);
				foreach (SfsUser user in room.Users) Push(user, "chat.message", message);
			}
		}
	}
}
