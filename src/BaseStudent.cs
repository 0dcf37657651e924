/*
 * Base for student head items: Init stores the classmate record, looks up the name text and avatar
 * image under this transform, then shows the name at once and the avatar when its download
 * finishes. Subclasses extend Init and read info.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 基础学生类（有游戏或者没有游戏界面都会继承这些）
/// </summary>
public class BaseStudent : MonoBehaviour
{
	/// <summary>
	/// 名字的文本组件
	/// </summary>
	[SerializeField]
	protected Text nameText = default;
	/// <summary>
	/// 头像图片的组件
	/// </summary>
	[SerializeField]
	protected RawImage headImage = default;
	/// <summary>
	/// 学生基础数据
	/// </summary>
	protected LoginData.ClassmateObj info;

	public virtual void Init(LoginData.ClassmateObj classmateObj)
	{
		info = classmateObj;
		// These lookups replace any serialized references, so children named "NameText" and
		// "HeadBg/Head/RawImage" must exist.
		nameText = transform.Find("NameText").GetComponent<Text>();
		headImage = transform.Find("HeadBg/Head/RawImage").GetComponent<RawImage>();
		SetUI();
	}

	public string GetAccount()
	{
		return info.account;
	}

	private void SetUI()
	{
		nameText.text = info.username;
		UnityWebRequestMgr.Instance.GetTexture(info.avatar, (float progress) => { }, new DelGetTextureCallback((string error, Texture2D texture) =>
		{
			if (string.IsNullOrEmpty(error))
			{
				headImage.texture = texture;
			}
			else
				Debug.Log(error);
		}), 0);
	}
}
