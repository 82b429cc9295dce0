/*
 * Runs a treasure-box item lottery for one box at a time. AddTreasure loads a box's slot table
 * from JSON and queues it. DoLotterySlotRecursively, guarded by isLock, takes one entry and runs
 * DoLotterySlot, which draws a weighted random item, animates a spinning reel and a result panel
 * on a per-frame elapsed timer, reports the item through onDone, and then signals completion so
 * the next queued box starts. Boxes waiting behind the running one show as up to three stock
 * icons, which StokTreasureBox moves forward after each draw. treasure_one selects the red objects
 * and any other box kind selects the blue ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace UI
{
    public class UITreasureSlotManager : MonoBehaviour
    {
        private SoundManager soundManager;
        /// <summary>
        /// One queued draw: the box kind picks red or blue visuals, the item/weight pairs are
        /// sorted by ascending weight, and onDone receives the drawn item.
        /// </summary>
        private class LotteryModel
        {
            public eMapObject treasureBoxEnum;
            public Tuple<eRaceItem, float>[] itemEnumAndRatios;
            public Action<eRaceItem> onDone;
        }

        /// <summary>
        /// Base spin time in seconds before the reel stops; GetSlotTimeAdjusted may halve it.
        /// </summary>
        private const float SlotTime = 4f;
        private readonly Queue<LotteryModel> lotteryModelQueue = new Queue<LotteryModel>();


        private UI2DSprite[] itemIconSp = new UI2DSprite[7];
        private UI2DSprite itemIconGet;
        /// <summary>
        /// stockArray index 0 is unused; slots 1 to 3 hold the icon shown for the first, second and
        /// third waiting box. stockAniArray slots 0 to 3 hold the short end animations.
        /// </summary>
        private GameObject[] stockArray = new GameObject[4];
        private GameObject[] stockAniArray = new GameObject[4];

        [SerializeField] private GameObject treasureBoxBlue;
        [SerializeField] private GameObject treasureBoxRed;
        [SerializeField] private GameObject treasureBoxOpenBlue;
        [SerializeField] private GameObject treasureBoxOpenRed;
        [SerializeField] private GameObject treasureBoxEnd;
        [SerializeField] private GameObject treasureBoxGet;

        [SerializeField] private GameObject treasureBoxWaitBlue2;
        [SerializeField] private GameObject treasureBoxWaitRed2;
        [SerializeField] private GameObject treasureBoxWaitBlue3;
        [SerializeField] private GameObject treasureBoxWaitRed3;
        [SerializeField] private GameObject treasureBoxWaitBlue4;
        [SerializeField] private GameObject treasureBoxWaitRed4;

        [SerializeField] private GameObject treasureBoxWaitEndBlue2;
        [SerializeField] private GameObject treasureBoxWaitEndBlue3;
        [SerializeField] private GameObject treasureBoxWaitEndBlue4;

        [SerializeField] private GameObject treasureBoxWaitEndRed2;
        [SerializeField] private GameObject treasureBoxWaitEndRed3;
        [SerializeField] private GameObject treasureBoxWaitEndRed4;

        private SpriteLoader spriteLoader4itemAtlas;

        /// <summary>
        /// For example, a GetMyType() of 3 loads "Json/TreasureSlot03.json". A load error is only
        /// logged and nothing is queued, so onDone is never called for that box. The subscription
        /// ends with this GameObject.
        /// </summary>
        public void AddTreasure(eMapObject treasureBoxEnum, Action<eRaceItem> onDone)
        {
            JsonUtilityWrapper.LoadFromJsonAsyncObservable<TreasureSlotModel>(
                        string.Format("Json/TreasureSlot{0:00}.json", (int)treasureBoxEnum.GetMyType()))
                    .Subscribe(model =>
                    {
                        lotteryModelQueue.Enqueue(new LotteryModel
                        {
                            treasureBoxEnum = treasureBoxEnum,
                            itemEnumAndRatios = model.slotElementModels
                                                     .Select(m => new Tuple<eRaceItem, float>(m.item, m.ratio))
                                                     .OrderBy(tuple => tuple.Item2)
                                                    .ToArray(),
                            onDone = onDone
                        });

                        // If no draw is running, this starts one at once and dequeues the entry
                        // just added, so the counts below are the number of boxes waiting behind a
                        // running draw.
                        DoLotterySlotRecursively();

                        // Example: while a draw runs, a first waiting box shows icon 2, a second
                        // shows icon 3 and a third shows icon 4; a fourth or later waiting box
                        // adds no icon. When idle, the count here is 0 and no icon appears.
                        if (lotteryModelQueue.Count == 1)
                        {
                            stockArray[1] = (treasureBoxEnum == eMapObject.treasure_one ? treasureBoxWaitRed2 : treasureBoxWaitBlue2);
                            stockArray[1].SetActive(true);
                        }
                        if (lotteryModelQueue.Count == 2)
                        {
                            stockArray[2] = (treasureBoxEnum == eMapObject.treasure_one ? treasureBoxWaitRed3 : treasureBoxWaitBlue3);
                            stockArray[2].SetActive(true);

                        }
                        if (lotteryModelQueue.Count == 3)
                        {
                            stockArray[3] = (treasureBoxEnum == eMapObject.treasure_one ? treasureBoxWaitRed4 : treasureBoxWaitBlue4);
                            stockArray[3].SetActive(true);

                        }
                    }, Debug.LogError)
                    .AddTo(gameObject);
        }

        private bool isLock;
        /// <summary>
        /// isLock allows only one draw at a time; when that draw's observable emits, the lock is
        /// released and the method calls itself for the next entry, and it stops once the queue is
        /// empty.
        /// </summary>
        private void DoLotterySlotRecursively()
        {
            if (isLock || lotteryModelQueue.Count == 0) return;
            isLock = true;

            DoLotterySlot(lotteryModelQueue.Dequeue())
                    .Subscribe(_ =>
                    {
                        isLock = false;
                        DoLotterySlotRecursively();
                    })
                    .AddTo(gameObject);
        }

        /// <summary>
        /// Set when the reel starts spinning and cleared when the result appears; only one draw
        /// runs at a time, so one field serves every draw.
        /// </summary>
        private bool slotStart;

        /// <summary>
        /// Called at the end of each draw, after that draw's entry was dequeued, so queueList[0] is
        /// the box that runs next. All stock icons are hidden; then for up to four waiting boxes a
        /// 0.18-second end animation plays, and each later box's icon comes back one position
        /// forward. Example: with three boxes waiting, the second gets icon 2 and the third gets
        /// icon 3, while the first only plays its end animation.
        /// </summary>
        private void StokTreasureBox()
        {
            var queueList = lotteryModelQueue.ToArray();

            for (int i = 1; i <= 3; i++)
            {
                if (stockArray[i] != null)
                {
                    stockArray[i].SetActive(false);
                }
            }

            // Caps the loop at four entries, one per stock animation slot.
            int danCount = (lotteryModelQueue.Count >= 4 ? 4 : lotteryModelQueue.Count);

            if (danCount >= 1)
            {
                for (int i = 1; i <= danCount; i++)
                {
                    if (i == 1)
                    {
                        stockAniArray[0] = (queueList[0].treasureBoxEnum == eMapObject.treasure_one ? treasureBoxWaitEndRed2 : treasureBoxWaitEndBlue2);
                        stockAniArray[0].SetActive(true);
                        IDisposable disposable = null;
                        // Each timer follows per-frame elapsed time and disposes itself on the
                        // first frame at or past 0.18 seconds, just after hiding the animation.
                        disposable = Util.RxElapsedUpdate()
                        .Subscribe(elapsed =>
                        {
                            if (elapsed >= 0.18f)
                            {
                                stockAniArray[0].SetActive(false);
                            }
                            if (elapsed >= 0.18f && stockAniArray[0].activeSelf == false)
                            {
                                disposable.SafeDispose();
                                disposable = null;
                            }
                        })
                        .AddTo(gameObject);
                    }

                    if (i == 2)
                    {
                        stockArray[1] = (queueList[1].treasureBoxEnum == eMapObject.treasure_one ? treasureBoxWaitRed2 : treasureBoxWaitBlue2);
                        stockAniArray[0] = (queueList[0].treasureBoxEnum == eMapObject.treasure_one ? treasureBoxWaitEndRed2 : treasureBoxWaitEndBlue2);
                        stockAniArray[1] = (queueList[1].treasureBoxEnum == eMapObject.treasure_one ? treasureBoxWaitEndRed3 : treasureBoxWaitEndBlue3);
                        stockAniArray[0].SetActive(true);
                        stockAniArray[1].SetActive(true);
                        IDisposable disposable = null;
                        disposable = Util.RxElapsedUpdate()
                        .Subscribe(elapsed =>
                        {
                            if (elapsed >= 0.18f)
                            {
                                stockAniArray[0].SetActive(false);
                                stockAniArray[1].SetActive(false);
                            }
                            if (elapsed >= 0.18f && stockAniArray[1].activeSelf == false)
                            {
                                stockArray[1].SetActive(true);
                                disposable.SafeDispose();
                                disposable = null;
                            }
                        })
                        .AddTo(gameObject);
                    }

                    if (i == 3)
                    {
                        stockArray[2] = (queueList[2].treasureBoxEnum == eMapObject.treasure_one ? treasureBoxWaitRed3 : treasureBoxWaitBlue3);
                        stockAniArray[2] = (queueList[2].treasureBoxEnum == eMapObject.treasure_one ? treasureBoxWaitEndRed3 : treasureBoxWaitEndBlue3);
                        // Hides the icon 2 that the i == 2 pass just set; that pass's timer turns
                        // it back on after 0.18 seconds.
                        stockArray[1].SetActive(false);
                        stockAniArray[2].SetActive(true);
                        IDisposable disposable = null;
                        disposable = Util.RxElapsedUpdate()
                        .Subscribe(elapsed =>
                        {
                            if (elapsed >= 0.18f)
                            {
                                stockAniArray[2].SetActive(false);
                            }
                            if (elapsed >= 0.18f && stockAniArray[2].activeSelf == false)
                            {
                                stockArray[2].SetActive(true);
                                disposable.SafeDispose();
                                disposable = null;
                            }
                        })
                        .AddTo(gameObject);
                    }

                    if (i == 4)
                    {
                        stockArray[3] = (queueList[3].treasureBoxEnum == eMapObject.treasure_one ? treasureBoxWaitRed4 : treasureBoxWaitBlue4);
                        stockAniArray[3] = (queueList[3].treasureBoxEnum == eMapObject.treasure_one ? treasureBoxWaitEndRed4 : treasureBoxWaitEndBlue4);
                        stockArray[2].SetActive(false);
                        stockAniArray[3].SetActive(true);
                        IDisposable disposable = null;
                        disposable = Util.RxElapsedUpdate()
                        .Subscribe(elapsed =>
                        {
                            if (elapsed >= 0.18f)
                            {
                                stockAniArray[3].SetActive(false);
                            }
                            if (elapsed >= 0.18f && stockAniArray[3].activeSelf == false)
                            {
                                stockArray[3].SetActive(true);
                                disposable.SafeDispose();
                                disposable = null;
                            }
                        })
                        .AddTo(gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Halves the 4-second spin to 2 seconds while three or more boxes are waiting. It is read
        /// every frame, so the stop time can change mid-spin as boxes are added.
        /// </summary>
        private float GetSlotTimeAdjusted()
        {
            float slotTimeAdjusted = SlotTime;

            if (lotteryModelQueue.Count >= 3)
                slotTimeAdjusted *= 0.5f;

            return slotTimeAdjusted;
        }

        private IObservable<Unit> DoLotterySlot(LotteryModel lotteryModel)
        {
            // A ReplaySubject keeps the completion signal, so a subscriber that attaches after it
            // fired still receives it.
            ReplaySubject<Unit> subject = new ReplaySubject<Unit>();

            eRaceItem winningItemEnum = eRaceItem.none;
            // Weighted pick: weights are added in ascending order until the sum exceeds rand.
            // Example with weights 0.1, 0.3, 0.6: rand 0.35 passes 0.1 and stops at 0.4, giving
            // the second item. If rand is not below the total, e.g. weights summing to 0.8 with
            // rand 0.9, the result stays eRaceItem.none.
            float rand = UnityEngine.Random.value;   // [0.0, 1.0]
            float border = 0f;
            for (int i = 0; i < lotteryModel.itemEnumAndRatios.Length; i++)
            {
                border += lotteryModel.itemEnumAndRatios[i].Item2;
                if (rand < border)
                {
                    winningItemEnum = lotteryModel.itemEnumAndRatios[i].Item1;
                    break;
                }
            }

            var targetTreasureBoxOpen = lotteryModel.treasureBoxEnum == eMapObject.treasure_one ? treasureBoxOpenRed : treasureBoxOpenBlue;
            var targetTreasureBoxEnd = treasureBoxEnd;
            var targetTreasureBoxGet = treasureBoxGet;
            var targetTreasureBox = lotteryModel.treasureBoxEnum == eMapObject.treasure_one ? treasureBoxRed : treasureBoxBlue;
            var reel = targetTreasureBox.transform.Find("ScrollView").GetComponent<UIScrollView>();
            // Six distinct numbers from 0 to 5 in random order; slot 0 is then overwritten with
            // the winner's number, so icons Item-0 to Item-5 show decoys plus the winner, who may
            // appear twice. Sprite names look like "item-slot-003" for 3.
            var shuffledEnumList = Enumerable.Range(0, 6).OrderBy(i => Guid.NewGuid()).ToArray();
            shuffledEnumList[0] = (int)winningItemEnum;
            for (int i = 0; i < shuffledEnumList.Count(); i++)
            {
                itemIconSp[i] = targetTreasureBox.transform.Find("ScrollView/Grid/Item-" + i).GetComponent<UI2DSprite>();
                itemIconSp[i].GetComponent<UI2DSprite>().sprite2D = spriteLoader4itemAtlas.GetSprite("item-slot-00" + shuffledEnumList[i]);
            }

            itemIconGet = targetTreasureBoxGet.transform.Find("Item").GetComponent<UI2DSprite>();
            // The result panel always shows the winning item.
            itemIconGet.GetComponent<UI2DSprite>().sprite2D = spriteLoader4itemAtlas.GetSprite("item-slot-00" + shuffledEnumList[0]);

            targetTreasureBoxOpen.SetActive(true);

            IDisposable disposable = null;
            // Per-frame timeline from subscription: the open box shows until 1.2 s; the reel
            // scrolls until slotTime (4 s or 2 s), then is stopped and recentred; at slotTime+1
            // the result panels replace the reel; at slotTime+2 the draw ends. With 4 s this is
            // 1.2, 4, 5 and 6 seconds.
            disposable = Util.RxElapsedUpdate()
                    .Subscribe(elapsed =>
                    {
                        var slotTimeAdjusted = GetSlotTimeAdjusted();
                        if (elapsed >= 1.2f)
                        {
                            // オープンボックスが表示しているとき
                            if (targetTreasureBoxOpen.activeSelf)
                            {
                                // The open box is still active only on the first frame past 1.2 s,
                                // so the start sound is requested once.
                                soundManager.PlaySEIfNotPlaying(eSoundEffect.ID023_RouletteStart, true);
                            }

                            targetTreasureBoxOpen.SafeSetActive(false);
                            targetTreasureBox.SafeSetActive(true);
                            slotStart = true;
                        }

                        if (slotStart && reel != null)
                        {
                            reel.Scroll(-0.03f);
                            if (elapsed >= slotTimeAdjusted + 1f)
                            {
                                // The end panel is inactive only on the first frame past
                                // slotTime+1, so the stop and end sounds play once.
                                if (!targetTreasureBoxEnd.activeSelf)
                                {
                                    soundManager.StopSE(eSoundEffect.ID023_RouletteStart);
                                    soundManager.PlaySE(eSoundEffect.ID024_RouletteEnd, false);
                                }

                                slotStart = false;
                                targetTreasureBoxGet.SafeSetActive(true);
                                targetTreasureBoxEnd.SafeSetActive(true);
                                targetTreasureBox.SafeSetActive(false);

                            }
                            else if (elapsed >= slotTimeAdjusted)
                            {
                                // 時間になったら強制的にストップさせる
                                reel.Scroll(0f);
                                reel.GetComponent<UICenterOnChild>().Recenter();
                            }
                        }

                        // This needs the end panel shown in the step above, so it only fires after
                        // the result appears. The order is: hide panels, call onDone, move stock
                        // icons, then emit, which unlocks and starts the next queued draw.
                        if (targetTreasureBoxEnd != null && targetTreasureBoxEnd.activeSelf && elapsed >= slotTimeAdjusted + 2f)
                        {
                            disposable.SafeDispose();
                            disposable = null;


                            targetTreasureBoxGet.SafeSetActive(false);
                            targetTreasureBoxEnd.SafeSetActive(false);
                            lotteryModel.onDone.Call(winningItemEnum);

                            StokTreasureBox();

                            subject.OnNext(Unit.Default);
                            subject.OnCompleted();
                        }
                    })
                    .AddTo(gameObject);

            return subject.AsObservable();
        }



        private void Awake()
        {
            // Uses the item sprite atlas shared through GameSceneData; it must exist before any
            // draw starts.
            spriteLoader4itemAtlas = GameSceneData.Instance.itemSpriteLoader;
            treasureBoxBlue.SetActive(false);
            treasureBoxRed.SetActive(false);
            treasureBoxOpenBlue.SetActive(false);
            treasureBoxOpenRed.SetActive(false);
            treasureBoxEnd.SetActive(false);
            treasureBoxGet.SetActive(false);
            treasureBoxWaitBlue2.SafeSetActive(false);
            treasureBoxWaitRed2.SafeSetActive(false);
            treasureBoxWaitBlue3.SafeSetActive(false);
            treasureBoxWaitRed3.SafeSetActive(false);
            treasureBoxWaitBlue4.SafeSetActive(false);
            treasureBoxWaitRed4.SafeSetActive(false);
            treasureBoxWaitEndBlue2.SafeSetActive(false);
            treasureBoxWaitEndBlue3.SafeSetActive(false);
            treasureBoxWaitEndBlue4.SafeSetActive(false);

            soundManager = SoundManager.Instance;
        }

        private void OnDestroy()
        {
            // Entries still queued are dropped, so their onDone callbacks are never called.
            lotteryModelQueue.Clear();
            spriteLoader4itemAtlas = null;
        }
    }
}
