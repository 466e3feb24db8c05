/*
 * Runs a card-matching round. Open reads the round settings from the panel parameters and starts a
 * round. CreateTemplate builds a shuffled grid holding each icon twice. Each click reveals a card
 * and costs a step. When the second card finishes opening, the pair is compared: a mismatch flips
 * both back and resets the streak, and a match pays a reward that grows with the streak and may
 * trigger an icon-specific bonus. CannotPlayMask blocks input while a pair resolves, and whichever
 * handler finishes the pair clears it. At the end the player can continue with leftover steps and
 * reward, restart, or cash out diamonds.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
public class PlayPanel : UIBase
{
    public Transform TemplateRoot;
    public PlayFlipCardTemplate Template;
    public Button ReturnBtn;
    public GameObject CannotPlayMask;
    public Text StepText;
    public Text RewardText;
    public GameObject Effect01;
    public GameObject Effect02;
    public GameObject OverTipObj;
    public Text OverTipText;
    public Button OverGameRestart;
    public Button OverReturn;
    public Button NextGameBtn;//!下一关按钮
    private List<PlayFlipCardTemplate> loadedTemplates;
    private List<Tween> tweens;
    /// <summary>
    /// First and second cards of the current attempt; both are null between attempts, and the
    /// second being set means the pair is resolving.
    /// </summary>
    private PlayFlipCardTemplate PreviousCard;
    private PlayFlipCardTemplate NextCard;
    /// <summary>
    /// Maps an icon ID to the bonus run after a pair with that icon is matched; each bonus has to
    /// clear CannotPlayMask itself.
    /// </summary>
    private Dictionary<string, Action> specialMatchAction;
    private int stepNum;//!步数
    private int rewardNum;//!奖励
    private bool isEnd;//!是否结束
    private int continuousNum;//!奖励连乘数
    private int rewardRate;//!奖励倍率
    /// <summary>
    /// Count of rounds chained with the next-level button; it raises the cash-out multiplier and
    /// drops to zero on failure or restart.
    /// </summary>
    private int continuousGameNum;//!连续进行下一关次数
    /// <summary>
    /// The initial values read in Open; every new round starts from them, and only steps, reward
    /// and streak can carry over.
    /// </summary>
    private int initCount;
    private int initStep;
    private int initRate;
    private int level;

    public void Awake()
    {
        loadedTemplates = new List<PlayFlipCardTemplate>();
        specialMatchAction = new Dictionary<string, Action>()
        {
            {ItemConst.scrollIconID,ScrollMatchEvent},
            {ItemConst.hammerIconID,HammerMatchEvent },
            {ItemConst.breadIconID,BreadMatchEvent },
            {ItemConst.swordIconID,SwordMatchEvent }
        };
        tweens = new List<Tween>();
        ReturnBtn.onClick.AddListener(ReturnBtnClicked);
        OverReturn.onClick.AddListener(OverGameResult);
        NextGameBtn.onClick.AddListener(StartNextGame);
        OverGameRestart.onClick.AddListener(RestartGame);
    }

    public override void Close()
    {
        // Stops the staggered scale tweens so none of them runs on cards after the panel closes.
        if (tweens != null && tweens.Count > 0)
        {
            foreach (var item in tweens)
            {
                item.Kill();
            }
        }

        base.Close();
    }

    public void OnDestroy()
    {
        tweens = null;
        loadedTemplates = null;
        specialMatchAction = null;
        // Listeners added in Awake are removed here, so a destroyed panel keeps no click handlers.
        ReturnBtn.onClick.RemoveListener(ReturnBtnClicked);
        OverReturn.onClick.RemoveListener(OverGameResult);
        NextGameBtn.onClick.RemoveListener(StartNextGame);
        OverGameRestart.onClick.RemoveListener(RestartGame);
    }

    public override void Open()
    {
        base.Open();
        // Each parameter goes through ToString and int.Parse, so a missing key or a non-numeric
        // value throws here. "Count" is the number of pairs, not of cards.
        initCount = int.Parse(ParamDictionary["Count"].ToString());
        initStep = int.Parse(ParamDictionary["Step"].ToString());
        initRate = int.Parse(ParamDictionary["RewardRate"].ToString());
        level = int.Parse(ParamDictionary["Level"].ToString());
        continuousGameNum = 0;
        StartGame(initCount, initStep, initRate, 0, 0);
    }

    public override void Opening()
    {
        base.Opening();
    }

    public override void Register()
    {
        base.Register();
    }

    public override void UnRegister()
    {
        base.UnRegister();
    }

    private void StartGame(int count, int step, int rate, int reward, int continuousNum)
    {
        // Builds the new grid first. The remaining state resets synchronously, while the cards
        // appear only after the sprite callback runs.
        CreateTemplate(count);
        //! 设置步数
        SetStepNum(step);
        //! 设置奖励
        SetRewardNum(reward);
        //! 连乘数
        this.continuousNum = continuousNum;
        //! 奖励倍率
        rewardRate = rate;
        //! 第一个点击掀起的翻牌
        PreviousCard = null;
        //! 第二个点击掀起的翻牌
        NextCard = null;
        //! 匹配成功特效关闭
        Effect01.SetActive(false);
        //! 匹配成功特效关闭
        Effect02.SetActive(false);
        //!结束提示关闭
        OverTipObj.SetActive(false);
        //!当前关卡是否已经结束
        isEnd = false;
    }

    /// <summary>
    /// 设置步骤
    /// </summary>
    /// <param name="value"></param>
    private void SetStepNum(int value)
    {
        StepText.text = value.ToString();
        stepNum = value;
    }

    /// <summary>
    /// 设置奖励
    /// </summary>
    /// <param name="value"></param>
    private void SetRewardNum(int value)
    {
        RewardText.text = value.ToString();
        rewardNum = value;
    }

    /// <summary>
    /// 创建翻牌
    /// </summary>
    /// <param name="num"></param>
    private void CreateTemplate(int num)
    {
        // A count of zero or less leaves the current cards in place.
        if (num <= 0)
        {
            return;
        }

        // DestroyImmediate removes the old cards from TemplateRoot right away, so they are gone
        // before the new ones are parented there.
        ClearLoadedTemplate();

        var pairIcons = new string[num];

        // Picks num icons. For example, with 3 pairs and player icons A and B, the first shuffle
        // might give A then B, and a fresh shuffle supplies the third, such as B, so the pairs are
        // A, B and B.
        CreateUseIcons(0, num, null, pairIcons);

        // Each chosen icon is copied twice and the 2·num entries are shuffled, so every icon
        // appears an even number of times.
        var resultIcons = new string[pairIcons.Length * 2];

        pairIcons.CopyTo(resultIcons, 0);

        pairIcons.CopyTo(resultIcons, pairIcons.Length);

        resultIcons = OutOfOrderArray(resultIcons);

        // Every card shares one back sprite, taken from the config icon of the player's current
        // card back.
        MonoSingleton<ResourceManager>.Instance.ResourceLoadItemIconSprite(Singleton<ConfigManager>.Instance.ItemConfigDataDict[Singleton<PlayerManager>.Instance.Me.CurrentFlipCard].Icon, (sp) =>
        {
            // Unity reports a destroyed object as equal to null, so a panel destroyed before the
            // load finishes builds nothing.
            if (this == null) return;

            for (int i = 0; i < resultIcons.Length; i++)
            {
                var index = i;

                var cardObj = Instantiate(Template.gameObject);

                var cardTemplate = cardObj.GetComponent<PlayFlipCardTemplate>();

                cardTemplate.SetData(resultIcons[i], sp);

                cardTemplate.ClickedEvent = PlayFlipCardClickedHandler;

                cardTemplate.OpenAnimationEndEvent = PlayFlipCardOpenAnimationEndHandler;

                cardTemplate.CloseAnimationEndEvent = PlayFlipCardCloseAnimationEndHandler;

                cardTemplate.IsMatched = false;

                cardObj.transform.SetParent(TemplateRoot, false);

                loadedTemplates.Add(cardTemplate);

                // Each card grows with a 0.05 s stagger by position; with 12 cards the last starts
                // at 0.55 s and ends at 0.75 s, and only its completion hides the input mask.
                var tween = cardObj.transform.DOScale(Vector3.one, 0.2f).SetDelay(index * 0.05f).OnComplete(() =>
                 {
                     if (index == resultIcons.Length - 1)
                     {
                         CannotPlayMask.SetActive(false);
                     }
                 });

                tweens.Add(tween);
            }
        });
    }

    /// <summary>
    /// 清理已加载翻牌
    /// </summary>
    private void ClearLoadedTemplate()
    {
        for (int i = 0; i < loadedTemplates.Count; i++)
        {
            DestroyImmediate(loadedTemplates[i].gameObject);
        }

        loadedTemplates.Clear();
    }

    /// <summary>
    /// 翻牌点击回调
    /// </summary>
    /// <param name="template"></param>
    private void PlayFlipCardClickedHandler(PlayFlipCardTemplate template)
    {
        // No steps left means clicks are ignored.
        if (stepNum <= 0)
        {
            return;
        }

        // Click attempts that come while both cards are already set match neither branch and are
        // ignored.
        if (PreviousCard == null)
        {
            template.DoOpenAnimation();

            PreviousCard = template;

            SetStepNum(--stepNum);
        }
        else
        if (NextCard == null)
        {
            template.DoOpenAnimation();

            NextCard = template;

            // The mask goes up on the second card and stays up until a close animation, a plain
            // match, or a bonus handler clears it.
            CannotPlayMask.SetActive(true);
            SetStepNum(--stepNum);
        }
    }

    /// <summary>
    /// 翻牌打开动画结束回调
    /// </summary>
    /// <param name="template"></param>
    private void PlayFlipCardOpenAnimationEndHandler(PlayFlipCardTemplate template)
    {
        // Only the second card's open completion resolves a pair; the first card's completion does
        // nothing.
        if (NextCard != null && NextCard == template)
        {
            if (PreviousCard.IconID != NextCard.IconID)
            {
                PreviousCard.DoCloseAnimation();

                NextCard.DoCloseAnimation();
                //! 打开两张不相同的卡牌将清零连乘数
                continuousNum = 0;
            }
            else
            {
                MatchedEvent();
            }

            // The selection is cleared before the end check, while any close animations are still
            // running.
            PreviousCard = null;

            NextCard = null;

            CheckAllMatched();
        }
    }

    /// <summary>
    /// 匹配成功时进行的处理
    /// </summary>
    private void MatchedEvent()
    {
        var matchedID = PreviousCard.IconID;

        // The effects are switched off, moved and switched back on, so each match enables them
        // again at the new cards.
        Effect01.SetActive(false);

        Effect02.SetActive(false);

        PreviousCard.IsMatched = NextCard.IsMatched = true;

        // The reward is the rate multiplied by one more than the streak; with rate 10 and a streak
        // of 2, a match adds 10 + 20 = 30, and the streak then becomes 3.
        SetRewardNum(rewardNum + rewardRate + rewardRate * continuousNum);

        continuousNum++;

        Effect01.transform.position = PreviousCard.transform.position;

        Effect02.transform.position = NextCard.transform.position;

        Effect01.SetActive(true);

        Effect02.SetActive(true);

        // A bonus icon hands the mask to its bonus handler; any other icon unblocks input here.
        if (specialMatchAction.ContainsKey(matchedID))
        {
            specialMatchAction[matchedID]?.Invoke();
        }
        else
        {
            CannotPlayMask.SetActive(false);
        }
    }

    /// <summary>
    /// 卷轴匹配特效
    /// </summary>
    private void ScrollMatchEvent()
    {
        var unMatchedTemplates = new List<PlayFlipCardTemplate>();

        foreach (var item in loadedTemplates)
        {
            if (!item.IsMatched)
            {
                unMatchedTemplates.Add(item);
            }
        }

        var shuffledTemplates = OutOfOrderArray(unMatchedTemplates.ToArray());

        // Hints up to four random unmatched cards; with 3 unmatched, all three are hinted.
        var count = Mathf.Clamp(4, 0, unMatchedTemplates.Count);

        for (int i = 0; i < count; i++)
        {
            shuffledTemplates[i].ShowTips();
        }

        CannotPlayMask.SetActive(false);
    }

    /// <summary>
    /// 锤子匹配特效
    /// </summary>
    private void HammerMatchEvent()
    {
        CannotPlayMask.SetActive(false);
    }

    /// <summary>
    /// 面包匹配特效
    /// </summary>
    private void BreadMatchEvent()
    {
        // Grants six extra steps.
        SetStepNum(stepNum + 6);

        CannotPlayMask.SetActive(false);
    }

    /// <summary>
    /// 剑匹配特效
    /// </summary>
    private void SwordMatchEvent()
    {
        // The matched cards' list positions decide which neighbours are hinted around both of
        // them.
        var previousIndex = loadedTemplates.IndexOf(PreviousCard);

        var nextIndex = loadedTemplates.IndexOf(NextCard);

        foreach (var item in GetSwordUseTemplates(previousIndex))
        {
            item.ShowTips();
        }

        foreach (var item in GetSwordUseTemplates(nextIndex))
        {
            item.ShowTips();
        }

        CannotPlayMask.SetActive(false);
    }

    /// <summary>
    /// Returns the entries 4 before, 1 before, 1 after and 4 after index that lie within the list.
    /// For index 5 in 12 cards that is 1, 4, 6 and 9, and for index 0 it is only 1 and 4. The two
    /// matched cards' sets can overlap, so a card may be hinted twice.
    /// </summary>
    private List<PlayFlipCardTemplate> GetSwordUseTemplates(int index)
    {
        var results = new List<PlayFlipCardTemplate>();

        if (index - 4 >= 0)
        {
            results.Add(loadedTemplates[index - 4]);
        }

        if (index - 1 >= 0)
        {
            results.Add(loadedTemplates[index - 1]);
        }

        if (index + 1 < loadedTemplates.Count)
        {
            results.Add(loadedTemplates[index + 1]);
        }

        if (index + 4 < loadedTemplates.Count)
        {
            results.Add(loadedTemplates[index + 4]);
        }

        return results;
    }

    /// <summary>
    /// 翻牌关闭动画结束回调
    /// </summary>
    /// <param name="template"></param>
    private void PlayFlipCardCloseAnimationEndHandler(PlayFlipCardTemplate template)
    {
        // After the round ends, a closing card is not made clickable again and the mask is not
        // cleared.
        if (isEnd) return;
        template.CouldClick = true;

        CannotPlayMask.SetActive(false);
    }

    /// <summary>
    /// 检查是否全部匹配成功或步骤用完后关卡失败处理
    /// </summary>
    private void CheckAllMatched()
    {
        var allMatched = true;

        foreach (var item in loadedTemplates)
        {
            if (!item.IsMatched)
            {
                allMatched = false;
                break;
            }
        }

        // A full match wins even if the last pair used the final step; failure needs steps at
        // exactly zero with cards still unmatched.
        if (allMatched)
        {
            SucceessHandler();
        }
        else
        {
            if (stepNum == 0)
            {
                FaildHandler();
            }
        }
    }

    /// <summary>
    /// 成功处理
    /// </summary>
    private void SucceessHandler()
    {
        isEnd = true;

        OverTipText.text = "选择继续下一关或结算奖励";

        OverGameRestart.gameObject.SetActive(false);
        NextGameBtn.gameObject.SetActive(true);

        OverTipObj.SetActive(true);
        // A win counts one completion toward this level on the player.
        Singleton<PlayerManager>.Instance.Me.AddCompletedCount(level, 1);
    }

    /// <summary>
    /// 失败处理
    /// </summary>
    private void FaildHandler()
    {
        isEnd = true;

        OverTipText.text = "步数用尽";
        // A failed round zeroes the reward and the chain count, so cashing out afterwards pays
        // nothing.
        SetRewardNum(0);
        continuousGameNum = 0;
        OverGameRestart.gameObject.SetActive(true);
        NextGameBtn.gameObject.SetActive(false);

        OverTipObj.SetActive(true);
    }

    /// <summary>
    /// Fills createIcons from the end backwards, writing position Length − num, and recurses with
    /// num lowered by one. When index reaches the end of the shuffled player icons, it draws a
    /// fresh shuffle and starts again at 0, so icons repeat only after all have been used once.
    /// </summary>
    private void CreateUseIcons(int index, int num, string[] randomIcons, string[] createIcons)
    {
        if (num == 0)
        {
            return;
        }

        if (randomIcons == null)
        {
            randomIcons = GetOutOfOrderPlayerIcons();
        }

        if (index == randomIcons.Length)
        {
            randomIcons = GetOutOfOrderPlayerIcons();
            index = 0;
        }

        createIcons[createIcons.Length - num] = randomIcons[index];

        CreateUseIcons(++index, --num, randomIcons, createIcons);
    }

    private string[] GetOutOfOrderPlayerIcons()
    {
        var strArray = new string[Singleton<PlayerManager>.Instance.Me.CurrentFlipIcons.Count];

        for (int i = 0; i < Singleton<PlayerManager>.Instance.Me.CurrentFlipIcons.Count; i++)
        {
            strArray[i] = Singleton<PlayerManager>.Instance.Me.CurrentFlipIcons[i];
        }

        return OutOfOrderArray(strArray);
    }

    /// <summary>
    /// Shuffles the array in place, swapping each position with a random one in the whole range,
    /// and returns the same array.
    /// </summary>
    private T[] OutOfOrderArray<T>(T[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            var random = UnityEngine.Random.Range(0, array.Length);

            if (random != i)
            {
                var temp = array[i];

                array[i] = array[random];

                array[random] = temp;
            }
        }

        return array;
    }

    private void ReturnBtnClicked()
    {
        // The level select opens first and this panel closes in its callback; leaving this way
        // grants no diamonds.
        Singleton<UIManager>.Instance.OpenUI("LevelSelectPanel", null, () =>
        {
            Singleton<UIManager>.Instance.CloseUI(this);
        });
    }

    private void OverGameResult()
    {
        if (rewardNum != 0)
        {
            // The payout is the reward scaled up 10% per chained round and then truncated; for
            // example, 155 with one chained round gives 170.5, which pays 170.
            var myRewardNum = (int)(rewardNum * (1 + continuousGameNum / 10f));

            Singleton<PlayerManager>.Instance.Me.AddItem(ItemConst.diamondID, myRewardNum, true);
        }

        Singleton<UIManager>.Instance.OpenUI("LevelSelectPanel", null, () =>
         {
             Singleton<UIManager>.Instance.CloseUI(this);
         });
    }

    private void StartNextGame()
    {
        continuousGameNum++;
        // The next round gets the initial steps plus those left over, and it keeps the reward and
        // the streak.
        StartGame(initCount, initStep + stepNum, initRate, rewardNum, continuousNum);
    }

    private void RestartGame()
    {
        continuousGameNum = 0;

        // Starts the round over from the initial settings with no reward, streak or chain.
        StartGame(initCount, initStep, initRate, 0, 0);
    }
}
