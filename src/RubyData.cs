/// <summary>
/// One ruby of RubyScript: the character range it stands over and its text.
/// </summary>
[System.Serializable]
public struct RubyData
{
    public int num1;
    public int num2;
    public string txt;
}
