// The rules every job rests on (issue 2): Common's JSON readers and RegexUtilities' checks. No server needed.
using CommonClasses;
using Xunit;

public class RulesTests {
	[Fact]
	public void JsonReadersGiveTheValueOrTheMissingKeyDefault() {
		const string json = "{\"code\":\"1\",\"nick\":\"Bob#12\",\"ok\":\"true\",\"n\":7}";
		Assert.Equal("Bob#12", Common.JsonToString(json, "nick"));
		Assert.Equal("", Common.JsonToString(json, "none"));
		Assert.True(Common.JsonToBoolean(json, "ok"));
		Assert.False(Common.JsonToBoolean(json, "none"));
		Assert.Equal(1, Common.JsonToInt(json, "code"));   // quoted number
		Assert.Equal(7, Common.JsonToInt(json, "n"));
		Assert.Equal(-1, Common.JsonToInt(json, "none"));
		Assert.Equal(-1, Common.JsonToInt(json, "Bob"));   // only inside a value
	}

	[Theory]
	[InlineData("user@farm.com", true)]
	[InlineData("first.last@mail.farm.co", true)]
	[InlineData("userfarm.com", false)]
	[InlineData("user@", false)]
	[InlineData("", false)]
	[InlineData("Ann@Farm.COM", true)]            // case does not matter
	[InlineData("my ann@farm.com now", false)]    // the whole text must be the address
	public void EmailCheck(string email, bool valid) { Assert.Equal(valid, RegexUtilities.IsValidEmail(email)); }

	[Fact]
	public void LengthAndSpecialCharacterChecks() {
		Assert.True("abcd".IsAround(4, 20));
		Assert.False("abc".IsAround(4, 20));
		Assert.False(new string('a', 21).IsAround(4, 20));
		// HasNoSpecial is true when the text holds only letters (Latin or Hangul), digits and spaces.
		Assert.True("Farm 1".HasNoSpecial());
		Assert.True("농장7".HasNoSpecial());
		Assert.False("farm!".HasNoSpecial());
		Assert.False("a#b".HasNoSpecial());
	}
}
