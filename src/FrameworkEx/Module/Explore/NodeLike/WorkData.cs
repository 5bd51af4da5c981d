/*
 * One work entry: symbol, small and large texture URLs, an upload index, like count and names, and
 * a texture state. CompareTo sorts by TextureIndex, lowest first.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 一个作品(轨道截图): 自己的作品记录本地文件名和上传状态, 其他玩家的作品记录图片地址
/// </summary>
public class WorkData : IComparable<WorkData> {

    public enum HttpTextureState {
        Upload,
        Done,
        WaitDelete,
    }

    public string Symbol;
    public string SmallTextureUrl;
    public string LargeTextureUrl;
    public int TextureIndex;
    public int LikeCount;
    public bool IsLiked;
    public List<string> LikeNames = new List<string>();
    public HttpTextureState TextureState;

    // 按服务器上传顺序
    public int CompareTo(WorkData other) {
        return TextureIndex.CompareTo(other.TextureIndex);
    }
}
