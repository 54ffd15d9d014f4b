/*
 * Checks two JSONObject behaviours through ToString: strings added with AddField are written as
 * quoted, escaped JSON strings and never parsed, and a Copy can be changed without changing its
 * source.
 */
using Xunit;

public class JSONObjectTests
{
    [Fact]
    public void TextAddedAsAFieldOrAnElementStaysText()
    {
        JSONObject obj = new JSONObject(JSONObject.Type.OBJECT), arr = new JSONObject(JSONObject.Type.ARRAY);
        obj.AddField("id", "12");
        obj.AddField("raw", "{\"a\":1}");
        arr.AddField("7");
        arr.AddField("[1]");
        // The inner quotes of the raw text must come out escaped; parsed text would show a nested
        // object instead.
        Assert.Equal("{\"id\":\"12\",\"raw\":\"{\\\"a\\\":1}\"}", obj.ToString());
        Assert.Equal("[\"7\",\"[1]\"]", arr.ToString());
    }

    [Fact]
    public void ChangingACopyLeavesTheOriginal()
    {
        JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
        obj.AddField("n", 1);
        JSONObject copy = obj.Copy();
        // Setting a key that already exists replaces its value in place, so n keeps its first
        // position in the copy.
        copy.AddField("n", 2);
        copy.AddField("m", 3);
        Assert.Equal("{\"n\":1}", obj.ToString());
        Assert.Equal("{\"n\":2,\"m\":3}", copy.ToString());
    }
}
