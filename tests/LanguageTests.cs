/*
 * Checks how the text model switches the game's language. Loading a language refills its text
 * tables and the digit separator, and relabels every MenuTemplate in the scene by its title. An
 * unknown language falls back to english. A second test traces large-number suffixes, which come
 * first from the language file and then from generated letters.
 */
using UnityEngine;
using Xunit;

public class LanguageTests : GameTest {

    [Fact]
    public void ChangeLanguageFillsTheTextsAndRelabelsTemplates() {
        StartGame();
        GameObject labels = new GameObject("Labels");
        // Both templates exist before the switch, so ChangeLanguage must find templates already in
        // the scene and overwrite their Text components.
        MenuTemplate single = Label(labels, "#xml:main-menu");
        MenuTemplate listed = Label(labels, "##xmlList:1:autoclicker-names");

        TextModel.main.ChangeLanguage("german");
        Assert.Equal("german", TextModel.main.language);
        Assert.Equal(".", TextModel.main.didgitOperator);
        Assert.Equal("Einstellungen", single.relatedText.text);
        Assert.Equal("Funkelpony", listed.relatedText.text);
        Assert.Equal(6, TextModel.main.autoclickerNames.Length);
        Assert.Equal(18, TextModel.main.achievementNames.Length);

        TextModel.main.ChangeLanguage("english");
        Assert.Equal("Settings", single.relatedText.text);
        Assert.Equal("Sparkle Pony", listed.relatedText.text);

        // There is no such language, so the model ends on english and brings back the comma
        // separator.
        TextModel.main.ChangeLanguage("klingon");
        Assert.Equal("english", TextModel.main.language);
        Assert.Equal(",", TextModel.main.didgitOperator);
    }

    static MenuTemplate Label(GameObject parent, string title) {
        GameObject node = new GameObject(title);
        node.transform.SetParent(parent.transform, false);
        MenuTemplate template = node.AddComponent<MenuTemplate>();
        template.title = title;
        template.relatedText = node.AddComponent<UnityEngine.UI.Text>();
        return template;
    }

    [Fact]
    public void DigitSuffixesComeFromTheFileThenFromLetters() {
        StartGame();
        TextModel text = TextModel.main;
        Assert.Equal(string.Empty, text.GenerateDidgitStepSuffix(0));
        Assert.Equal(" K", text.GenerateDidgitStepSuffix(1));
        Assert.Equal(" T", text.GenerateDidgitStepSuffix(4));
        // Past the file's entries the suffix is built from letters: step 5 is a, step 30 is z, and
        // step 31 rolls over to two letters, ba.
        Assert.Equal(" a*", text.GenerateDidgitStepSuffix(5));
        Assert.Equal(" z*", text.GenerateDidgitStepSuffix(30));
        Assert.Equal(" ba*", text.GenerateDidgitStepSuffix(31));
    }
}
