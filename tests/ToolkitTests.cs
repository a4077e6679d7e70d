/*
 * Feeds literal strings and objects to single helpers and checks exact outputs. Empty, null and
 * malformed input is stressed, where helpers variously return an empty string, return null or
 * throw.
 */
using System;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The rules of Cutter and CollectTools that need no network.
/// </summary>
public class ToolkitTests
{
	[Fact]
	public void CutStringCutsBetweenMarkers()
	{
		Assert.Equal("c", Cutter.CutString("a<b>c</b>", "<b>", "</b>"));
		// The last argument is the start index: starting from 3 passes over the first <b> at 0,
		// and the one at 8 gives 2.
		Assert.Equal("2", Cutter.CutString("<b>1</b><b>2</b>", "<b>", "</b>", 3));
		// A missing end marker or a missing start marker gives an empty string, not null.
		Assert.Equal(string.Empty, Cutter.CutString("a<b>c", "<b>", "</b>"));
		Assert.Equal(string.Empty, Cutter.CutString("a c</b>", "<b>", "</b>"));
		// An empty start marker cuts from the beginning, an empty end marker cuts to the end, and
		// both empty return the whole input.
		Assert.Equal("a", Cutter.CutString("a<b>c", "", "<b>"));
		Assert.Equal("c", Cutter.CutString("a<b>c", "<b>", ""));
		Assert.Equal("a<b>c", Cutter.CutString("a<b>c", "", ""));
	}

	[Fact]
	public void CutStringByRegexReturnsTheFirstGroup()
	{
		// The pattern matches case-insensitively and the first group is returned; no match gives
		// an empty string.
		Assert.Equal("42", Cutter.CutString("ID=42;", @"id=(\d+)"));
		Assert.Equal(string.Empty, Cutter.CutString("id=x;", @"id=(\d+)"));
		Assert.Equal(new List<string> { "1", "2" }, Cutter.CutStrings("id=1;id=2;", @"id=(\d+)"));
	}

	[Fact]
	public void CutStringsWithARuleGivesOneRecordAPass()
	{
		// Each (*) in the rule becomes one field, and each match of the whole rule becomes one
		// record.
		List<string[]> records = Cutter.CutStrings("<tr><td>1</td><td>2</td></tr><tr><td>3</td><td>4</td></tr>", "<td>(*)</td><td>(*)</td>", "(*)");
		Assert.Equal(new[] { new[] { "1", "2" }, new[] { "3", "4" } }, records);
		// Empty input, or a rule with no (*), gives null rather than an empty list.
		Assert.Null(Cutter.CutStrings("", "<td>(*)</td>", "(*)"));
		Assert.Null(Cutter.CutStrings("<td>1</td>", "<td></td>", "(*)"));
		Assert.Equal(new[] { new[] { "1", "" }, new[] { "3", "4" } }, Cutter.CutStrings("<td>1</td><td></td><td>3</td><td>4</td>", "<td>(*)</td><td>(*)</td>", "(*)"));
		Assert.Equal(new[] { new[] { "1", "2" }, new[] { "3", "4" } }, Cutter.CutStrings("1</td><td>2</td>3</td><td>4</td>", "(*)</td><td>(*)</td>", "(*)"));
	}

	[Fact]
	public void SplitStringDropsEmptyItemsAndKeepsRegexGroups()
	{
		// Several separators may be given; empty items between them are dropped.
		Assert.Equal(new[] { "a", "b", "c" }, Cutter.SplitString("a,b;;c", ",", ";"));
		Assert.Equal(new[] { "a", "b" }, Cutter.SplitString("aXb", "x"));
		// Separators are case-insensitive regex patterns, and a captured group stays in the output
		// as its own item.
		Assert.Equal(new[] { "a", "X", "b" }, Cutter.SplitString("aXb", "(x)"));
		Assert.Equal(new[] { "a", "b" }, CollectTools.Split("a$$$b$$$", "$$$"));
	}

	[Fact]
	public void ToListUrlDropsTheQuotedPartOnPageOne()
	{
		// On page 1 the quoted '_' and [page] vanish; on page 3 only the quotes go and [page]
		// becomes 3.
		Assert.Equal("http://a/list/1.html", CollectTools.ToListUrl("http://a/list/1'_'[page].html", 1));
		Assert.Equal("http://a/list/1_3.html", CollectTools.ToListUrl("http://a/list/1'_'[page].html", 3));
	}

	[Fact]
	public void GetColonRightSplitsOnTheFullWidthColon()
	{
		Assert.Equal("张三", CollectTools.GetColonRight("主演：张三"));
		// Only the text between the first and second full-width colons is returned.
		Assert.Equal("a", CollectTools.GetColonRight("x：a：b"));
		// An ASCII colon does not split, so there is no second part and indexing throws.
		Assert.Throws<IndexOutOfRangeException>(() => CollectTools.GetColonRight("主演:张三"));
	}

	[Fact]
	public void RemoveAllHtmlDeletesTagsEntitiesAndBreaks()
	{
		Assert.Equal("ab", CollectTools.RemoveAllHtml("<p class=\"x\">a&nbsp;</p>\r\n\t<br/>b"));
		Assert.Null(CollectTools.RemoveAllHtml(null));
	}

	[Fact]
	public void ToGB2312TurnsUnicodeEscapesBack()
	{
		Assert.Equal("['第1集']", CollectTools.ToGB2312("['\\u7b2c1\\u96c6']"));
	}

	[Fact]
	public void UrlCheckAddsHttp()
	{
		Assert.Equal("http://www.a.com", CollectTools.UrlCheck(" www.a.com "));
		Assert.Equal("http://www.a.com/x", CollectTools.UrlCheck("http://www.a.com/x"));
		Assert.Equal("https://www.a.com/x", CollectTools.UrlCheck("https://www.a.com/x"));
		Assert.Null(CollectTools.UrlCheck(null));
	}

	[Fact]
	public void ToDataTableGivesAColumnAPropertyAndARowAnItem()
	{
		var table = new[] { new Contract.Movie { Name = "a" }, new Contract.Movie { Name = "b", Year = "2001" } }.ToDataTable();
		Assert.Equal(typeof(Contract.Movie).GetProperties().Length, table.Columns.Count);
		Assert.Equal(2, table.Rows.Count);
		// Unset properties become DBNull, while set ones keep their string.
		Assert.Equal("2001", table.Rows[1]["Year"]);
		Assert.Equal(DBNull.Value, table.Rows[0]["Year"]);
	}

	[Fact]
	public void UrlEncodeUsesTheCharsetAndUrlDecodeUtf8()
	{
		// Encoding uses the named charset's bytes in lowercase hex; decoding reads UTF-8 and turns
		// + into a space.
		Assert.Equal("%d6%d0%ce%c4", CollectTools.UrlEncode("中文", "gb2312"));
		Assert.Equal("%e4%b8%ad%e6%96%87", CollectTools.UrlEncode("中文", "utf-8"));
		Assert.Equal("中文 a", CollectTools.UrlDecode("%e4%b8%ad%e6%96%87+a"));
	}
}
