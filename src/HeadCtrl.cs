using UnityEngine;
using UnityEngine.UI;

public class HeadCtrl : MonoBehaviour
{
	private RawImage rawImage;
	private Text nameText;
	private LoginData.ClassmateObj classmateObj;

	/// <summary>
	/// A null classmate is stored but leaves the old name and avatar on screen.
	/// </summary>
	public void SetInfo(LoginData.ClassmateObj classmate)
    {
		classmateObj = classmate;
		if(classmateObj != null)
        {
			SetUI();
        }
    }

	/// <summary>
	/// rawImage and nameText are never assigned in this class, so they must be set before this
	/// runs.
	/// </summary>
	private void SetUI()
    {
		nameText.text = classmateObj.username;
		UnityWebRequestMgr.Instance.GetTexture(classmateObj.avatar, (float progress) => { },
			new DelGetTextureCallback((string error, Texture2D texture2D) =>
			{
				if (string.IsNullOrEmpty(error))
					rawImage.texture = texture2D;
				else
					Debug.LogWarning(this.GetType() + "/SetUI()/error!" + error);
			}), 0);
	}
}
