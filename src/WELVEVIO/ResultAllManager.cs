/*
 * Shows a table of every player's per-word scores plus a row of per-word averages. Each player
 * gets a clone of the template row, and the template itself is filled last with the average row.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using WELVEVIO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WELVEVIO
{
    public class ResultAllManager : MonoBehaviour
    {
        public GameObject data;
        public Transform ShowWords;

        public void SetData(List<ResultData> datas)
        {
            gameObject.SetActive(true);
            ResultData data_send = new ResultData("平均得分", new List<string>());
            foreach (var data in datas)
            {
                // this.data is the template field; the loop variable with the same name hides it.
                GameObject obj = Instantiate(this.data, this.data.transform.parent);
                obj.GetComponent<ResultDataItem>().SetData(data);

                foreach (var item in data.Data)
                {
                    // Sums each word's score across players, adding each word the first time it
                    // appears.
                    ResultData.ResultItem item1 = data_send.Data.Where(s => s.word == item.word).FirstOrDefault();
                    if (item1 != null)
                    {
                        item1.score += item.score;
                    }
                    else
                    {
                        data_send.Data.Add(new ResultData.ResultItem() { word = item.word, score = item.score });
                    }
                }
            }
            int num = datas.Count;
            int index = 0;
            foreach (var item in data_send.Data)
            {
                // Integer division by the player count: scores of 100, 50 and 0 over three players
                // average 50. A player without that word still counts in the divisor.
                item.score = item.score / num;
                // Word labels are filled only as far as ShowWords has children.
                if (index < ShowWords.childCount)
                {
                    ShowWords.GetChild(index).gameObject.SetActive(true);
                    ShowWords.GetChild(index).GetChild(1).GetComponent<Text>().text = item.word;
                }
                index++;
            }
            data.GetComponent<ResultDataItem>().SetData(data_send);

        }
    }
}
