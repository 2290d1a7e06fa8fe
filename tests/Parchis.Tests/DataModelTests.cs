/*
 * Unit tests for the model wrappers over server data, run without a server. They cover UserConfig
 * parsing and writing back, store benefits in user variables, RangeInfo and RankExtract defaults,
 * and how SFSObjectWrapper loads arrays and treats invalid input. Most tests reset the engine
 * first, and one creates a GameClient by hand where its game id matters.
 */
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using TaldaRio;
using TaldaRio.Extensions;
using TaldaRio.Model.UserConfig;
using UnityEngine;
using Xunit;

public class DataModelTests
{
	[Fact]
	public void UserConfigReadsStepsAndAudioFromJsonHashOrSfsAndPostsBackTheTutorialStep()
	{
		Engine.Reset();
		// The tutorial and audio values are JSON strings nested inside the JSON, hence the double
		// escaping.
		var json = "{\"tutorial\":\"{\\\"step\\\":2,\\\"stepInGame\\\":5}\",\"audio\":\"{\\\"music\\\":false}\"}";
		var sfs = new SFSObject();
		sfs.PutUtfString("tutorial", "{\"step\":2,\"stepInGame\":5}");
		sfs.PutUtfString("audio", "{\"music\":false}");

		// The same config must read the same from a JSON string, from the Hashtable it parses to,
		// and from an SFSObject with string fields.
		foreach (var data in new object[] { json, json.FromJSONString(), sfs })
		{
			var config = new UserConfig(data);
			Assert.Equal(2, config.Tutorial.Step);
			Assert.Equal(5, config.Tutorial.InGameStep);
			Assert.False(config.Audio.Music);
			// fx is absent from the audio JSON and reads as true.
			Assert.True(config.Audio.Fx);
		}

		// An empty object gives steps of 0 and both audio flags true.
		var empty = new UserConfig("{}");
		Assert.Equal(0, empty.Tutorial.Step);
		Assert.Equal(0, empty.Tutorial.InGameStep);
		Assert.True(empty.Audio.Music && empty.Audio.Fx);

		var changed = new UserConfig(json);
		changed.SetTutorialStep(3);
		// The raw hash goes through a JSON round trip; the nested values come back as strings that
		// are parsed again, and integers come back as long, hence 3L.
		var posted = changed.GetRawHash().ToJSONString().FromJSONString();
		var tutorial = ((string)posted["tutorial"]).FromJSONString();
		var audio = ((string)posted["audio"]).FromJSONString();
		Assert.Equal(3L, tutorial["step"]);
		Assert.Equal(5L, tutorial["stepInGame"]);
		Assert.Equal(false, audio["music"]);
		// fx, absent on input, is written out as true.
		Assert.Equal(true, audio["fx"]);
	}

	[Fact]
	public void UserVariablesListTheStoreBenefitsAsItemsWithTheirDescriptionAndValue()
	{
		var benefit = new SFSObject();
		benefit.PutInt("d", (int)Benefit.BenefitDesc.ParchisPawnColor);
		benefit.PutUtfString("v", "FF0000");
		var benefits = new SFSArray();
		benefits.AddSFSObject(benefit);
		var update = new SFSObject();
		update.PutSFSArray("benefits", benefits);
		// Built from an empty Hashtable, so the benefits come only through UpdateUser.
		var vars = new UserVariables(new Hashtable());
		vars.UpdateUser(update);

		// The pawn colour benefit is an item, not coins, and its value is the hex string as sent.
		Benefit listed = Assert.Single(vars.Benefits);
		Assert.True(listed.IsItem());
		Assert.False(listed.IsCoins());
		Assert.Equal(Benefit.BenefitDesc.ParchisPawnColor, listed.Description);
		Assert.Equal("FF0000", listed.GetValue());
	}

	[Fact]
	public void RangeInfoReadsSfsDataWithDefaultsAndTheSpecialMultiplierOfTheCurrentGame()
	{
		Engine.Reset();
		// IdVideoGame 7 selects the special multiplier under the key prefixed with 7, so the value
		// is 4, not 9.
		new GameObject("GameClient").AddComponent<GameClient>().IdVideoGame = 7;
		var data = new SFSObject();
		data.PutUtfString("title", "Pro");
		data.PutDouble("multiplier.dailyBonus", 2.5);
		data.PutInt("multiplier.fastPromo", 3);
		data.PutDouble("3.multiplier.special", 9);
		data.PutInt("7.multiplier.special", 4);
		data.PutInt("min", 10);
		// An int multiplier still reads as a double (3.0), and a long max reads as an int level
		// (20).
		data.PutLong("max", 20L);

		var range = new RangeInfo(data);

		Assert.Equal("Pro", range.Title);
		Assert.Equal(string.Empty, range.Description);
		Assert.Equal(2.5, range.DailyBonusMult);
		Assert.Equal(3.0, range.FastPromoMult);
		// Multipliers that are not sent default to 1.0, and a missing description is empty.
		Assert.Equal(1.0, range.CurrencyPackMult);
		Assert.Equal(1.0, range.FreeCoinsMult);
		Assert.Equal(4.0, range.SpecialGameMult);
		Assert.Equal(10, range.MinLvl);
		Assert.Equal(20, range.MaxLvl);
		// Without a max, MaxLvl is 0.
		Assert.Equal(0, new RangeInfo(new SFSObject()).MaxLvl);
	}

	[Fact]
	public void RankExtractReadsARowByIndexWithDefaultsForMissingEntries()
	{
		Engine.Reset();
		// Fields by index: 1 is the nickname, 3 the week points, 4 the level, 5 the total points
		// and 6 the global id. ServerId has no entry in this seven-field row and reads -1.
		var row = new SFSArray();
		row.AddInt(0);
		row.AddUtfString("Ana");
		row.AddInt(0);
		row.AddInt(120);
		row.AddInt(7);
		row.AddLong(5000L);
		row.AddLong(42L);

		var rank = new RankExtract(row);
		Assert.Equal(42L, rank.GlobalId);
		Assert.Equal("Ana", rank.Nickname);
		Assert.Equal(7, rank.Level);
		Assert.Equal(120, rank.WeekPoints);
		Assert.Equal(5000L, rank.TotalPoints);
		Assert.Equal(-1, rank.ServerId);

		var shortRow = new SFSArray();
		shortRow.AddInt(0);
		// A row with only the first field gives the defaults: id -1, "Player", and 0 for the level
		// and points.
		var partial = new RankExtract(shortRow);
		Assert.Equal(-1L, partial.GlobalId);
		Assert.Equal("Player", partial.Nickname);
		Assert.Equal(0, partial.Level);
		Assert.Equal(0L, partial.TotalPoints);
	}

	[Fact]
	public void CreateFromArrayReadsSfsArraysAndHashtableListsAndInvalidDataGivesAnEmptyObjectWithAWarning()
	{
		Engine.Reset();
		var sfsArray = new SFSArray();
		var first = new SFSObject();
		first.PutUtfString("title", "A");
		sfsArray.AddSFSObject(first);
		sfsArray.AddInt(5);
		// An element that is not an object still takes a slot, as null, so the count is 2.
		var fromSfs = SFSObjectWrapper<RangeInfo>.CreateFromArray(sfsArray);
		Assert.Equal(2, fromSfs.Count);
		Assert.Equal("A", fromSfs[0].Title);
		Assert.Null(fromSfs[1]);

		var list = new ArrayList { new Hashtable { { "title", "B" }, { "max", 3L } }, "not a hash", new Hashtable { { "title", "C" } } };
		// From an ArrayList, an element that is not a Hashtable is dropped, so only two results
		// remain.
		var fromList = SFSObjectWrapper<RangeInfo>.CreateFromArray(list);
		Assert.Equal(new[] { "B", "C" }, fromList.ConvertAll(r => r.Title));
		Assert.Equal(3, fromList[0].MaxLvl);

		// Warnings go to Console.Error, which is swapped for a StringWriter and restored in
		// finally so that later tests write to the real stream again.
		var stderr = System.Console.Error;
		var log = new System.IO.StringWriter();
		System.Console.SetError(log);
		try
		{
			// An int and a string that is not JSON are both invalid, and each gives an empty raw
			// object and an empty hash.
			foreach (var invalid in new object[] { 42, "not json" })
			{
				var range = new RangeInfo(invalid);
				Assert.Equal(0, range.GetRawObject().Size());
				Assert.Empty(range.GetRawHash());
			}
		}
		finally
		{
			System.Console.SetError(stderr);
		}
		var warnings = log.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
		// One warning line for each invalid input, naming the wrapper's type.
		Assert.Equal(2, warnings.Length);
		Assert.All(warnings, w => Assert.Contains("Warning: SFSObjectWrapper<TaldaRio.RangeInfo> can not be loaded from invalid data", w));
	}
}
