/*
 * Captures the screen into a full texture and a quarter-size thumbnail, then opens a share node
 * that shows the capture. The node keeps both textures and destroys them along with itself. Its
 * save button passes them to the page's ExploreLikeNode and is shown only when Init received true
 * and that node exists. The back button closes the node and then runs the finish callback if one
 * was set.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;

/// <summary>
/// 分享界面: 显示截屏或作品; 在探索页面可把截屏存入自己的作品(点赞作品展示)
/// </summary>
public class ShareNode : Node
{
    private const int ThumbnailScale = 4;

    private Texture2D _content;
    private Texture2D _thumb;
    private Action _finish;
    private bool _canSaveWork;

    /// <summary>
    /// 截屏(帧末), 回调done, 打开分享界面
    /// </summary>
    public static IEnumerator GetScreenshotAndOpenShareNode(Page page, Action done)
    {
        // Waiting for the end of the frame lets ReadPixels copy the finished frame.
        yield return new WaitForEndOfFrame();
        var content = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        content.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        content.Apply();
        var thumb = new Texture2D(content.width / ThumbnailScale, content.height / ThumbnailScale, TextureFormat.RGB24, false);
        // Uses nearest sampling: thumbnail pixel (x,y) takes source pixel (4x,4y), so a 1920x1080
        // capture gives 480x270.
        for (int y = 0; y < thumb.height; y++)
        {
            for (int x = 0; x < thumb.width; x++)
            {
                thumb.SetPixel(x, y, content.GetPixel(x * ThumbnailScale, y * ThumbnailScale));
            }
        }
        thumb.Apply();
        if (done != null)
        {
            // done runs before the share node is added and opened.
            done();
        }

        var shareNode = (ShareNode)page.AddNode<ShareNode>(false, true);
        // No finish callback is given here, so the back button only closes the node.
        shareNode.FillShareArgs(content, thumb, null);
        shareNode.Open();
    }

    public override void Init(params object[] args)
    {
        base.Init(args);
        _canSaveWork = args.Length > 0 && (bool)args[0];

        UIUtils.RegisterButton("BtnBack", () =>
        {
            Close(true);
            if (_finish != null)
            {
                _finish();
            }
        }, transform);
        UIUtils.RegisterButton("BtnSaveWork", () =>
        {
            ParentPage.GetNode<ExploreLikeNode>().ShareImageLike(_content, _thumb, () =>
            {
                // The button is hidden once the like node reports completion.
                transform.Find("BtnSaveWork").gameObject.SetActive(false);
            });
        }, transform);
    }

    public void FillShareArgs(Texture2D content, Texture2D thumb, Action finish)
    {
        _content = content;
        _thumb = thumb;
        _finish = finish;
    }

    public override void Open()
    {
        base.Open();
        // Moving to the last sibling draws the node above the page's other nodes.
        transform.SetAsLastSibling();
        transform.Find("RawImage").GetComponent<RawImage>().texture = _content;
        transform.Find("BtnSaveWork").gameObject.SetActive(_canSaveWork && ParentPage.GetNode<ExploreLikeNode>() != null);
    }

    private void OnDestroy()
    {
        Destroy(_content);
        Destroy(_thumb);
    }
}
