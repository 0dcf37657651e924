/*
 * Declares callback signatures used across the managers, such as the no-argument completion
 * callback and the float progress callback taken by the download methods.
 */
using UnityEngine;
using WELVEVIO;

/// <summary>
/// 代理
/// </summary>
public class DelegateManager : MonoBehaviour
{
    public delegate void SimpleDelegateObject<T>(T t);

    public delegate void SimpleDelegate ();
    public delegate void SimpleDelegateInt(int value);

    public delegate void SimpleDelegateString(string value);

    public delegate void SimpleDelegateFloat(float value);

    public delegate void SimpleDelegateBool(bool value);
    public delegate void UnitSelectDelegate(BookType _booktype, string _bookname, string _unitname, bool _isSelect);
}
