/*
 * Shows one classmate's name and downloaded avatar on a head item; SetInfo stores the record and
 * fills the UI only when it is not null, so a null record leaves the current display as it was.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeadCtrl : MonoBehaviour
{
	private RawImage rawImage;
	private Text nameText;
	private LoginData.ClassmateObj classmateObj;

	public void SetInfo(LoginData.ClassmateObj classmate)
    {
		classmateObj = classmate;
		if(classmateObj != null)
        {
			SetUI();
        }
    }

	/// <summary>
	/// rawImage and nameText are looked up on the head, which must contain "NameText" and
	/// "HeadBg/Head/RawImage" children.
	/// </summary>
	private void SetUI()
    {
		nameText = transform.Find("NameText").GetComponent<Text>();
		rawImage = transform.Find("HeadBg/Head/RawImage").GetComponent<RawImage>();
		nameText.text = classmateObj.username;
		UnityWebRequestMgr.Instance.GetTexture(classmateObj.avatar, (float progress) => { },
			new DelGetTextureCallback((string error, Texture2D texture2D) =>
			{
				// On a failed download the previous texture stays, and the warning names this type
				// and method.
				if (string.IsNullOrEmpty(error))
					rawImage.texture = texture2D;
				else
					Debug.LogWarning(this.GetType() + "/SetUI()/error!" + error);
			}), 0);
	}
}
