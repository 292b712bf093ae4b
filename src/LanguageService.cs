/*
 * Loads one language XML file from Unity Resources and looks up text in it by tag name.
 * LoadLanguage must run first. GetSingleText and GetTextList then query the loaded document with
 * XPath and pass each result through FormatInnerText. CloseLanguageLoad ends the session by
 * closing the reader and dropping the document.
 */
using UnityEngine;
using System.IO;
using System.Xml;

public class LanguageService {
    XmlDocument languageDoc;

    XmlReader reader;

    public LanguageService() {

    }

    //使いたい言語のxmlを読み込む
    public void LoadLanguage(string language) {

        languageDoc = new XmlDocument();

        // The file is looked up as Resources/languages/<language>, so "english" must exist there
        // as a text asset.
        TextAsset textAsset = Resources.Load<TextAsset>("languages/" + language);

        reader = XmlReader.Create(new StringReader(textAsset.text));

        languageDoc.Load(reader);

    }

    //一つの文であった時にその値を返す
    public string GetSingleText(string tag) {

        // Takes the first text child of the first element with this tag anywhere in the document.
        XmlNode xNode = languageDoc.SelectSingleNode("//" + tag + "/text");

        return FormatInnerText(xNode.InnerText);
    }

    // 複数個ある文をXMLの上から順にstring[]として返す
    public string[] GetTextList(string tag) {

        // Every child node of the tag is returned in document order, one string per child.
        XmlNodeList xNodeList = languageDoc.SelectSingleNode("//" + tag).ChildNodes;

        string[] textList = new string[xNodeList.Count];

        for (int i = 0; i < xNodeList.Count; i++) {

            textList[i] = FormatInnerText(xNodeList.Item(i).InnerText);

        }

        return textList;

    }

    private string FormatInnerText(string text) {

        // Turns a literal backslash-n into a newline, then removes a single space on each side of
        // a newline, so "a \\n b" becomes "a" and "b" on two lines.
        return text.Replace("\\n", "\n").Replace(" \n ", "\n");

    }

    //xmlClose
    public void CloseLanguageLoad() {

        // Only valid after LoadLanguage, since the reader is created there.
        reader.Close();
        languageDoc = null;

    }

}
