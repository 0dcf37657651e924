/*
 * Checks engine-free rules of ToolFunManager and GameDataManager through their singletons: MD5
 * hex, time stamps, hex colours, the JSON key walk, unit selection per book and team numbering.
 * The assembly attribute turns off parallel runs for the whole assembly, since these singletons
 * and the scene tests share state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Rules the jobs rest on that need no engine: hashing, time stamps, colours and the JSON key walk.</summary>
public class ToolFunManagerTests
{
    readonly ToolFunManager tools = ToolFunManager.Instance;

    [Fact]
    public void Md5IsLowercaseHexOfUtf8()
    {
        // Expected values are lowercase hex; the second input covers non-ASCII text, encoded as
        // UTF-8.
        Assert.Equal("e10adc3949ba59abbe56e057f20f883e", tools.UserMd5("123456"));
        Assert.Equal("a7bac2239fcdcb3a067903d8077c4a07", tools.UserMd5("中文"));
    }

    [Fact]
    public void TimeStampsRoundTripThroughGetDateTime()
    {
        // Seconds give 10 digits and milliseconds 13. GetDateTime reads seconds and lands within
        // two seconds of DateTime.Now, so the result is local time.
        string seconds = tools.GetTimeStamp(true);
        Assert.Equal(10, seconds.Length);
        Assert.Equal(13, tools.GetTimeStamp(false).Length);
        Assert.InRange((tools.GetDateTime(seconds) - DateTime.Now).TotalSeconds, -2, 2);
        // "60" minus "0" is exactly one minute, which shows the input is counted in seconds.
        Assert.Equal(TimeSpan.FromMinutes(1), tools.GetDateTime("60") - tools.GetDateTime("0"));
    }

    [Fact]
    public void HexToColorReadsSixDigits()
    {
        // Each digit pair becomes a channel over 255: hex 80 is 128, so green is 128/255. Six
        // digits give an alpha of 1.
        Color c = tools.HexToColor("FF8000");
        Assert.Equal(1f, c.r);
        Assert.Equal(128 / 255f, c.g);
        Assert.Equal(0f, c.b);
        Assert.Equal(1f, c.a);
    }

    [Fact]
    public void JsonKeyWalkReadsIntsAndStrings()
    {
        string json = "{\"errorinfo\":{\"errorid\":21},\"data\":{\"type\":\"teacher\",\"date\":\"22\",\"link\":null}}";
        // The walk follows the keys in order. A quoted "22" still reads as an int, a JSON null
        // reads as an empty string, and a missing key throws.
        Assert.Equal(21, tools.GetWebRequestIntValue(new[] { "errorinfo", "errorid" }, json));
        Assert.Equal(22, tools.GetWebRequestIntValue(new[] { "data", "date" }, json));
        Assert.Equal("teacher", tools.GetWebRequestStringValue(new[] { "data", "type" }, json));
        Assert.Equal("", tools.GetWebRequestStringValue(new[] { "data", "link" }, json));
        Assert.ThrowsAny<Exception>(() => tools.GetWebRequestIntValue(new[] { "data", "missing" }, json));
    }
}

/// <summary>The PK selection: units per book and teams.</summary>
public class GameDataManagerTests
{
    readonly GameDataManager data = GameDataManager.Instance;

    [Fact]
    public void UnitsAreAddedOnceAndAnEmptiedBookIsDropped()
    {
        // Adding unit "2" twice keeps one copy, units keep insertion order, and the selection is
        // per book type.
        data.AddOrRemoveBookUnit(BookType.TK, "Z", "1", true);
        data.AddOrRemoveBookUnit(BookType.TK, "Z", "2", true);
        data.AddOrRemoveBookUnit(BookType.TK, "Z", "2", true);
        Assert.Equal(new List<string> { "1", "2" }, data.GetUnitInSelectBook(BookType.TK, "Z"));
        Assert.True(data.ExistBookUnit(BookType.TK, "Z", "2"));
        Assert.False(data.ExistBookUnit(BookType.TKA, "Z", "2"));

        // Removing the last unit drops book Z, so its unit list comes back null.
        data.AddOrRemoveBookUnit(BookType.TK, "Z", "1", false);
        data.AddOrRemoveBookUnit(BookType.TK, "Z", "2", false);
        Assert.Null(data.GetUnitInSelectBook(BookType.TK, "Z"));
        Assert.DoesNotContain(data.GetSelectBook(BookType.TK), b => b.name == "Z");
    }

    [Fact]
    public void TeamsAreRenumberedAfterARemoval()
    {
        // Team numbers start at 1. ClearTeam at both ends keeps this test from depending on other
        // tests or leaking into them.
        data.ClearTeam();
        Assert.Equal(1, data.NewTeam(new List<string> { "s01" }));
        Assert.Equal(2, data.NewTeam(new List<string> { "s02" }));
        Assert.Equal(3, data.NewTeam(new List<string> { "s03", "s04" }));
        Assert.Equal(4, data.GetStudentCountInGame());

        // Removing team 2 shifts team 3 down to 2, and the student count falls by that team's one
        // member.
        data.RemoveTeam(2);
        Assert.Equal(new[] { 1, 2 }, data.GetTeams().Keys);
        Assert.True(data.IsGoup("s04", out int team));
        Assert.Equal(2, team);
        Assert.False(data.IsGoup("s02", out _));
        Assert.Equal(3, data.GetStudentCountInGame());
        data.ClearTeam();
    }
}
