/*
 * Drives the loading scene. Awake checks the read-along bundle, then the pages bundle, and
 * downloads each if needed while updating the text and slider. The download callbacks set the two
 * flags. Update polls them each frame, and once both are true it starts the scene load and clears
 * them so the load starts only once.
 */
using UnityEngine;
using UnityEngine.UI;

public class Loading :BaseCallback
{
    Text text;
    Slider slider;
    bool eBookDone = false,pagesDone=false;
    protected override void Awake()
    {
        eBookDone = false;
        pagesDone = false;
        Transform root = GameObject.Find("Canvas").transform;
        text = root.Find("Text").GetComponent<Text>();
        slider = root.Find("Slider").GetComponent<Slider>();
        text.text = "正在检查课本点读资源包(1)版本";
        slider.value = 0;
        DownLoadE_BookAssets();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        

        if (eBookDone && pagesDone)
        {
            text.text = "准备进入...";
            GetComponent<AsyncLoadScene>()?.LoadScene();
            eBookDone = pagesDone = false;
        }
    }

    void DownLoadE_BookAssets()
    {
        //检查课本点读资源更新情况
        if (Singleton<E_BookDataManager>.Instance.IsNeedDownLoadEBookAB())
        {
            text.text = "课本点读资源(1)需要更新...";
            // The pages check starts only from the completion callback, so the two downloads never
            // overlap on the one slider.
            Singleton<E_BookDataManager>.Instance.DownLoadE_BookAB(progress =>
            {
                slider.value = progress;
            }, () =>
            {
                text.text = "课本点读资源(1)更新完成";
                eBookDone = true;
                //课本点读资源2
                DownLoadE_BookPagesAssets();
            });
        }
        else
        {
            text.text = "课本点读资源(1)不需要更新...";
            eBookDone = true;
            //课本点读资源2
            DownLoadE_BookPagesAssets();
        }
    }

    /// <summary>
    /// 课本点读资源2
    /// </summary>
    void DownLoadE_BookPagesAssets()
    {
        text.gameObject.SetActive(true);
        // Resets the slider so progress for the second bundle starts from empty.
        slider.value = 0;
        text.text = "正在检查课本点读资源(2)版本";
        if (Singleton<E_BookDataManager>.Instance.IsNeedDownLoadEBookPagesAB())
        {
            text.text = "课本点读资源(2)需要更新...";
            Singleton<E_BookDataManager>.Instance.DownLoadE_BookPagesAB(progress =>
            {
                slider.value = progress;
            },()=> {
                text.text = "课本点读资源(2)更新完成";
                pagesDone = true;
            });
        }
        else
        {
            text.text = "课本点读资源(2)不需要更新...";
            pagesDone = true;
        }
    }
}
