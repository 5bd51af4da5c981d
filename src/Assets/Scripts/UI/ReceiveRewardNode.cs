/*
 * Shows a reward button whose look is chosen by a RewardType. For each enum name there is one
 * extra asset, placed under BtnReward. CreateReceiveRewardNode passes a callback and the type.
 * Clicking the button hands that callback a closer, so the caller decides when the node closes.
 * Without a callback, a click closes the node at once.
 */
using System;
using Miroza.UI;

public class ReceiveRewardNode : Node, IExtraAsset
{
    public enum RewardType
    {
        ExploreGift,
    }

    public StructUtils.Tuple<string, string>[] GetExtraAssets()
    {
        // Builds one tuple per enum name and assumes the values run 0..n-1. With the single
        // member, this gives "FrameworkEx/Module/Explore/ExploreGift" placed under "BtnReward".
        int num = Enum.GetNames(typeof(RewardType)).Length;
        StructUtils.Tuple<string, string>[] array = new StructUtils.Tuple<string, string>[num];
        for (int i = 0; i < num; i++)
        {
            array[i] = new StructUtils.Tuple<string, string>(string.Format("FrameworkEx/Module/Explore/{0}", (RewardType)i), "BtnReward");
        }
        return array;
    }

    public static void CreateReceiveRewardNode(Page page, Action<Action> callback, RewardType type)
    {
        page.AddNode<ReceiveRewardNode>(true, new object[] { callback, type } );
    }
    
    public override void Init(params object[] args)
    {
        base.Init(args);

        UIUtils.RegisterButton("BtnReward", () =>
        {
            // The callback receives a closer instead of the node closing itself, so the reward can
            // finish before the node goes away.
            if (args.Length > 0 && args[0] is Action<Action>)
            {
                if ((Action<Action>)args[0] != null)
                {
                    ((Action<Action>)args[0])(() =>
                    {
                        // Unity's overloaded null check skips Close if the node has already been
                        // destroyed when the caller invokes the closer.
                        if (this != null)
                        {
                            Close(true);
                        }
                    });
                }
            }
            else
            {
                Close(true);
            }
        }, transform);

        // Requires exactly the RewardType type, so a boxed int does not select a look.
        if (args.Length > 1 && args[1].GetType() == typeof(RewardType))
        {
            ChoiceType((RewardType)args[1]);
        }
    }

    public override void Open()
    {
        base.Open();
        // Moves the node to the end of its siblings so it draws above them.
        this.transform.SetAsLastSibling();
    }

    #region function
    private void ChoiceType(RewardType rewardType)
    {
        // Reuses an existing child named after the type. If none exists, it attaches the matching
        // extra asset, found by the enum's integer index.
        var rewardTransform = transform.Find(string.Format("BtnReward/{0}", rewardType));
        if (rewardTransform != null)
        {
            rewardTransform.gameObject.SetActive(true);
        }
        else
        {
            ExtraAssetsUtils.AddExtraAsset(GetExtraAssets()[(int)rewardType], transform);
        }
    }
    #endregion
}
