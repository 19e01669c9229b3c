using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartWritesTheEncryptedSaveAndEscapeQuits()
    {
        string data = Play.Menu();
        string saved = File.ReadAllText(Path.Combine(data, "redSurvive"));
        Assert.DoesNotContain("stageID", saved);
        Assert.Contains("\"stageID\":0", Encryption.DecryptDES(saved, UnityEngine.PlayerPrefs.GetString("key")));
        Player.Key("escape");
        Assert.True(UnityEngine.Application.isQuitting);
    }
}
