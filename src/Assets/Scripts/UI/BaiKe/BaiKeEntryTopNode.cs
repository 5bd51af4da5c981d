/*
 * Shows entry progress as a filled bar with a count label and places milestone markers along the
 * bar from a '|'-separated list of counts. It also shows the hat at the player's index.
 * FillEntryStatistics lays out the markers first and then fills the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;

public class BaiKeEntryTopNode : Node
{
    public Slider _progress;
    public Transform _splitParent;
    public Text _ShowText;
    public Transform _tipBallHat;

    public void FillEntryStatistics(int curCount, int allCount)
    {
        InitSplitHat(curCount, allCount);
        FillEntryProgress(curCount, allCount);
    }

    private void FillEntryProgress(int curCount, int allCount)
    {
        // With zero entries the fill area is hidden rather than given a value. Otherwise the value
        // is the ratio: 3 of 12 gives 0.25, and the label reads 3/12.
        if (curCount == 0)
        {
            _progress.transform.FindChild("Fill Area").gameObject.SetActive(false);
        }
        else
        {
            _progress.transform.FindChild("Fill Area").gameObject.SetActive(true);
            _progress.value = (float)curCount / (float)allCount;
        }
        _ShowText.text = curCount + "/" + allCount;
    }

    private void InitSplitHat(int curCount, int allCount)
    {
        // Blank items are skipped without advancing splitIndex, so the nth non-empty count drives
        // the nth child of _splitParent, which must have that many children. int.Parse throws on a
        // non-numeric item.
        string[] strList = ModuleConstantData.Instance.TipBallHatSplit.Split(new char[] { '|' });
        int splitIndex = 0;
        foreach (var item in strList)
        {
            if (string.IsNullOrEmpty(item.Trim()))
            {
                continue;
            }
            GameObject splitObj = _splitParent.GetChild(splitIndex).gameObject;
            splitObj.SetActive(false);
            int splitCount = int.Parse(item.Trim());
            if (splitCount <= allCount)
            {
                // Equal min and max anchors pin the marker at that fraction of the bar width,
                // shifted left by 0.02, so a count of 6 of 12 gives 0.48. Counts above allCount
                // leave their marker hidden.
                float posX = ((float)splitCount / (float)allCount) - 0.02f;
                splitObj.GetComponent<RectTransform>().anchorMin = new Vector2(posX, 1);
                splitObj.GetComponent<RectTransform>().anchorMax = new Vector2(posX, 1);
                splitObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -60);
                splitObj.SetActive(true);

                if (splitCount == allCount)
                {
                    // A marker at exactly the total stays placed but hides the first Image found
                    // on it or its children.
                    splitObj.GetComponentInChildren<Image>().enabled = false;
                }
            }
            splitIndex++;
        }

        // All hats are hidden and only the one at the player's hat index is shown.
        for (int i = 0; i < _tipBallHat.childCount; i++)
        {
            _tipBallHat.GetChild(i).gameObject.SetActive(false);
        }
        _tipBallHat.GetChild(PlayerInfo.Instance.GetHatIndex()).gameObject.SetActive(true);
    }
}
