using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using System;
using System.Collections.Generic;


public class RubyScript : UIBehaviour, IMeshModifier
{
    /************          Public            ************/
    public int rubyValue = 0;                                                  // ルビの数。
    /// <summary>
    /// Holds 10 rubies to start with; both arrays grow by 10 when a text has more markers.
    /// </summary>
    public RubyData[] rubyData = new RubyData[10];                             // ルビデータ
    public GameObject[] rubyPrefabs = new GameObject[10];                      // ルビのプレハブを格納。

    /************          Private           ************/
    private Vector2[] textMeshPos = new Vector2[100];

   /// <summary>
   /// テキストとルビの部分を切り離す。入力テキスト は、削除したいruby文字があった場合、[  ]の中に : を区切りとして、[ ]の前 : ruby文字 の順番で入力する。
   /// ({例}:「強敵[きょうてき:]」)
   /// この関数を始める前に必ずResetRuby();を使用してください。
   /// </summary>
    public string CutRuby(string txt1)
    {
        // Each call handles only the first marker and then recurses on the shortened text, until
        // one of the three symbols is missing.
        int num1 = txt1.IndexOf('[');                                     // [ の OBJ 内での Index(番号)を得る
        int num2 = txt1.IndexOf(':', num1 + 1);                           // [ の後の : の OBJ 内での Index(番号)を得る
        int num3 = txt1.IndexOf(']');                                     // ] の OBJ 内での Index(番号)を得る

        //{ [ }、{ : }、{ ] }どれかが見つからない場合　処理を終了 
        if (num1 == -1 || num2 == -1 || num3 == -1) { return txt1; }

        string str1 = txt1.Substring(0, num1);                          // [ の前のOBJ
        string str2 = txt1.Substring(num1 + 1, num2 - num1 - 1);        // [ と : の間のOBJ
        string str3 = txt1.Substring(num2 + 1, num3 - num2 - 1);        // : と ] の間のOBJ
        string str4 = txt1.Substring(num3 + 1);                         // ] の後のOBJ

        if (rubyValue == rubyData.Length) { Array.Resize(ref rubyData, rubyValue + 10); Array.Resize(ref rubyPrefabs, rubyValue + 10); }
        rubyData[rubyValue].num1 = num1;
        // The minus 2 makes num2 the index of the last base character once "[" and ":" are
        // removed, e.g. "a[bc:x]" gives num1 1, num2 2.
        rubyData[rubyValue].num2 = num2 - 2;
        rubyData[rubyValue].txt = str3;

        rubyValue++;

        // Characters are counted after the earlier markers have been removed, so these indices
        // match the text as displayed.
        return CutRuby(str1 + str2 + str4);
    }
    /// <summary>     
    /// string型をインプットすると、 &lt;:&gt;の記号で囲まれた部分を非表示に、 &lt;&gt;の記号で囲まれた部分を上にふりがなで付けられます。<br/>                 
    /// この関数を始める前に必ずただしくResetRuby();を使用してください。
    /// </summary>
    /// <param name="_text"></param>
    /// <param name="_rubyColor"></param>
    /// <returns></returns>
    public string GetExceptRubyText(string _text, Color _rubyColor)
    {
        // Destroys the previous ruby objects and sets the counter to zero before parsing, so
        // rubies never pile up between calls.
        ResetRuby();                                                            // 下にあるResetRuby();の説明参照

        int num1 = _text.IndexOf('<');                                          // < の OBJ 内での Index(番号)を得る
        int num2 = _text.IndexOf(':', num1 + 1);                                // < の後の : の OBJ 内での Index(番号)を得る
        int num3 = _text.IndexOf('>');                                          // > の OBJ 内での Index(番号)を得る
        // Loops while all three symbols are present; each pass strips the first marker and keeps
        // its reading.
        while (num1 != -1 && num2 != -1 && num3 != -1)                          //num番のどれかが(-1)(~0~)だったらループを終了し次へ
        {
            string str1 = _text.Substring(0, num1);                 // < の前   のOBJ
            string str2 = _text.Substring(num1 + 1, num2 - num1 - 1);         // < と : の間のOBJ
            string str3 = _text.Substring(num2 + 1, num3 - num2 - 1);         // : と > の間のOBJ
            string str4 = _text.Substring(num3 + 1);                          // > の後   のOBJ

            if (rubyValue == rubyData.Length) { Array.Resize(ref rubyData, rubyValue + 10); Array.Resize(ref rubyPrefabs, rubyValue + 10); }
            rubyData[rubyValue].num1 = num1;
            // The minus 2 corrects for the removed "<" and ":", giving the index of the last base
            // character in the stripped text.
            rubyData[rubyValue].num2 = num2 - 2;
            rubyData[rubyValue].txt = str3;

            rubyValue++;
            _text = str1 + str2 + str4;
            num1 = _text.IndexOf('<');                                          // < の OBJ 内での Index(番号)を得る
            num2 = _text.IndexOf(':', num1 + 1);                                // < の後の : の OBJ 内での Index(番号)を得る
            num3 = _text.IndexOf('>');                                          // > の OBJ 内での Index(番号)を得る
        }

        Vector3 RubyOffset = Vector3.zero;                                      // ルビの場所を調整
        // Puts the rubies far off to start with; ModifyVertices moves them over their characters
        // once the mesh is built.
        RubyOffset.y -= 200;
        for (int i = 0; i < rubyValue; i++)                                     // ルビのプレハブを作る
        {
            rubyPrefabs[i] = Instantiate(MessageManager.Instance.rubyPrefab);
            rubyPrefabs[i].GetComponent<Text>().color = _rubyColor;
            // Parents each ruby under this text, so its local position uses the same space as the
            // vertices read in ModifyVertices.
            rubyPrefabs[i].transform.SetParent(transform);
            rubyPrefabs[i].GetComponent<Text>().text = rubyData[i].txt;
            rubyPrefabs[i].transform.localScale = Vector3.one;
            rubyPrefabs[i].transform.localPosition = RubyOffset;
        }
        return _text;
    }
    /// <summary>
    /// GetExceptRubyText();,   CutRuby();という関数を使用する際、始めにこの関数を使ってentryなどをリセットしてください。       
    /// </summary>
    public void ResetRuby()
    {
        for (int i = 0; i < rubyValue; i++)
        {
            Destroy(rubyPrefabs[i]);
            rubyPrefabs[i] = null;
        }
        rubyValue = 0;
    }

    public void ModifyMesh(Mesh mesh)
    {
    }
    public void ModifyMesh(VertexHelper verts)
    {
        if (!IsActive())
        {
            return;
        }

        var vertexList = new List<UIVertex>();
        verts.GetUIVertexStream(vertexList);

        // The vertices are only read here and put back unchanged; the hook is used to learn where
        // each character sits.
        ModifyVertices(vertexList);

        verts.Clear();
        verts.AddUIVertexTriangleStream(vertexList);
    }
    private void ModifyVertices(List<UIVertex> vertexList)
    {
        int i = 0; // letter index
        // Each character is six vertices in the triangle stream; the midpoint of vertex 0 and
        // vertex 2 is its centre. textMeshPos is sized to the characters of this pass.
        textMeshPos = new Vector2[vertexList.Count / 6];
        for (var p = 0; p < vertexList.Count; p += 6)
        {
            textMeshPos[i] = new Vector2((vertexList[p].position.x + vertexList[p + 2].position.x) * 0.5f, (vertexList[p].position.y + vertexList[p + 2].position.y) * 0.5f);
            i++;
        }
        // Rubies sit 0.9 times the font size above the midpoint between the centres of the first
        // and last base character.
        float height = GetComponent<Text>().fontSize * 0.9f;

        for (var i2 = 0; i2 < rubyValue; i2++)
        {
            int num1 = rubyData[i2].num1;
            int num2 = rubyData[i2].num2;
            // A ruby is moved only when its last base character was drawn, so reading beyond the
            // characters laid out this pass does not happen.
            if (i >= num2 + 1)
            {
                rubyPrefabs[i2].transform.localPosition = new Vector3((textMeshPos[num1].x + textMeshPos[num2].x) * 0.5f, (textMeshPos[num1].y + textMeshPos[num2].y) * 0.5f + height, 0f);
            }
        }
    }
}
