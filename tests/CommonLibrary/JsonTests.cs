/*
 * Round-trips Hashtable and ArrayList values through the JSON encoder and decoder and pins down
 * how the text comes back. Every number decodes as a double, a null value keeps its key, and
 * strings keep their escaped characters. Malformed or trailing text decodes to null instead of
 * throwing. Enums encode as their numbers, and any other object makes the whole encode return
 * null.
 */
using System.Collections;
using CommonLibrary.Protocol.JSON;
using Xunit;

namespace Tests.Library
{
    public class JsonTests
    {
        [Fact]
        public void EncodedTableDecodesToHashtableArrayListAndDouble()
        {
            var table = new Hashtable
            {
                { "name", "a \"quoted\"\\ line\n" },
                { "count", 5 },
                { "ratio", 0.25 },
                { "on", true },
                { "none", null },
                { "list", new ArrayList { 1, "x", new Hashtable { { "k", -2.5e3 } } } },
            };

            var decoded = (Hashtable)Json.JsonDecode(Json.JsonEncode(table));

            Assert.Equal("a \"quoted\"\\ line\n", decoded["name"]);
            // The integer 5 comes back as the double 5.0, so callers must not cast decoded numbers
            // to int.
            Assert.Equal(5.0, decoded["count"]);
            Assert.Equal(0.25, decoded["ratio"]);
            Assert.Equal(true, decoded["on"]);
            // ContainsKey is checked as well, because the indexer also returns null for a missing
            // key.
            Assert.True(decoded.ContainsKey("none") && decoded["none"] == null);
            var list = (ArrayList)decoded["list"];
            Assert.Equal(1.0, list[0]);
            Assert.Equal("x", list[1]);
            Assert.Equal(-2500.0, ((Hashtable)list[2])["k"]);
        }

        [Theory]
        [InlineData("{\"a\":1")]
        [InlineData("{\"a\" 1}")]
        [InlineData("[1,]")]
        [InlineData("\"open")]
        [InlineData("{\"a\":1} x")]
        [InlineData("tru")]
        public void InvalidTextDecodesToNull(string json)
        {
            // Covers a missing close brace, a missing colon, a trailing comma, an unclosed string,
            // text after the value and a cut-off literal; each yields null instead of an
            // exception.
            Assert.Null(Json.JsonDecode(json));
        }

        [Fact]
        public void DecodeReadsEscapesAndWhiteSpace()
        {
            var decoded = (Hashtable)Json.JsonDecode(" { \"s\" : \"\\u00e9\\t\\/\" , \"e\" : [ ] } ");

            Assert.Equal("\u00e9\t/", decoded["s"]);
            Assert.Empty((ArrayList)decoded["e"]);
        }

        [Fact]
        public void EnumsEncodeAsNumbersAndOtherObjectsAreRefused()
        {
            // Parity.Even has the value 2, so it is written as the bare number 2.
            Assert.Equal("[2]", Json.JsonEncode(new ArrayList { System.IO.Ports.Parity.Even }));
            // One value that cannot be encoded makes the whole result null, not a partial text.
            Assert.Null(Json.JsonEncode(new Hashtable { { "o", new object() } }));
        }
    }
}
