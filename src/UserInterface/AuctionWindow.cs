/*
 * Runs a timed auction in which the player bids against randomly generated bots, shown as a chat
 * log of speech bubbles. SetupWindow fills the item panel and resets state. BeginAuction posts a
 * welcome bubble, routes the browser's Back action to a leave prompt and scrolls the view down
 * before the timers start. Update then drives two phases that share currentDuration: a main timer
 * during which bots bid at random, and a going once, twice, three countdown that any new bid
 * restarts. At step three the winner is settled, the auction is removed from Internetz and the
 * close callback runs after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quests;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UserInterface
{
    public class AuctionWindow : MonoBehaviour
    {
        /// <summary>
        /// Outer scroll view; it is disabled during the auction so only the code moves it, and
        /// OnDisable turns it back on.
        /// </summary>
        [SerializeField] private ScrollRect scroll;
        [SerializeField] private RectTransform container;
        [SerializeField] private Image gunImage;
        [SerializeField] private TextMeshProUGUI gunName;
        [SerializeField] private I2.Loc.LocalizationParamsManager gunPriceParams;
        [SerializeField] private TextMeshProUGUI auctionDescription;
        [SerializeField] private Button btnBid;

        [Header("Bid Window")] 
        [SerializeField] private TextMeshProUGUI bidWindowHeader;
        [SerializeField] private TextMeshProUGUI auctionTimer;
        [SerializeField] private Image timerImage;
        [SerializeField] private ScrollRect auctionBidWindow;
        [SerializeField] private RectTransform auctionBidBubblesContainer;
        [SerializeField] private GameObject auctioneerBubblePrefab;
        [SerializeField] private GameObject playerBubblePrefab;
        [SerializeField] private CanvasGroup bidButtons;
        [SerializeField] private Animator timerAnimator;

        /// <summary>
        /// BidderName indexes this array directly, so it must hold at least one set or a bot bid
        /// throws.
        /// </summary>
        [SerializeField] private ClientSet[] clientNames;
        
        private Browser browser;
        
        private ComponentPool<AuctionTextBubble> auctioneerBubblePool;
        private ComponentPool<AuctionTextBubble> playerBubblePool;
        private AuctionItem itemInAuction;
        private Action closeAuctionWindow;
        /// <summary>
        /// Last bot picked, kept so the next bot bid can avoid the same name; player bids do not
        /// change it.
        /// </summary>
        private Client currentBidder;

        //Auction timers
        private float auctionDuration;
        private float countdownDuration;
        /// <summary>
        /// Seconds left in the current phase, used by the main timer and by each countdown step.
        /// </summary>
        private float currentDuration;
        /// <summary>
        /// Divisor for the timer ring drain: the auction length at first, then the step length once
        /// the countdown begins, so the ring empties once per phase.
        /// </summary>
        private float timerFillDuration;
        //Auction checks and object values
        private bool auctionStarted;
        /// <summary>
        /// auctionStarted gates all of Update, and the other two flags pick the ticking phase;
        /// after the main timer ends only the countdown flag is set.
        /// </summary>
        private bool inAuction;
        private bool inAuctionCountdown;
        /// <summary>
        /// Empty until someone bids; step three picks its bubble by whether this is empty, and the
        /// win goes to the player only if it matches their name.
        /// </summary>
        private string currentTopBidderName;
        /// <summary>
        /// Countdown step from 0 to 3; at 3 the timer shows 0 and bots stop bidding.
        /// </summary>
        private int auctionCountdown;
        private int currentBid;
        private int randomBotBid;
        private int[] bids = {5, 10, 25};
        /// <summary>
        /// Mean seconds between bot bids: each frame a bot bids with chance deltaTime divided by
        /// this, e.g. 0.0167 / 20 at 60 fps, about one bid per 20 seconds.
        /// </summary>
        public float approxBidTimeForNPC = 20;

        private void Awake()
        {
            browser = GetComponentInParent<Browser>();
            auctioneerBubblePool = new ComponentPool<AuctionTextBubble>(auctioneerBubblePrefab);
            playerBubblePool = new ComponentPool<AuctionTextBubble>(playerBubblePrefab);
        }

        /// <summary>
        /// Must run before BeginAuction: it hides bubbles from an earlier auction, resets both
        /// phases and loads the durations and panel from the item; the quick-bid buttons stay
        /// locked until the timer starts.
        /// </summary>
        public void SetupWindow(AuctionItem item, Action onCloseWindow)
        {
            closeAuctionWindow = onCloseWindow;
            auctioneerBubblePool.SetPooledActive(false);
            playerBubblePool.SetPooledActive(false);
            
            //Prepare timers
            inAuction = false;
            inAuctionCountdown = false;
            auctionStarted = false;
            
            auctionDuration = Internetz.INSTANCE.AuctionDuration;
            countdownDuration = Internetz.INSTANCE.auctionCountdownDuration;

            timerFillDuration = auctionDuration;
            currentDuration = auctionDuration;
            currentBid = item.CurrentBid;
            
            auctionCountdown = 0;

            //Setup window
            scroll.enabled = false;
            btnBid.interactable = true;
            bidButtons.interactable = false;
            itemInAuction = item;
            currentTopBidderName = "";
            gunImage.sprite = item.Photo;
            gunName.text = item.Name;
            gunPriceParams.SetParameterValue("PRICE", currentBid.ToString());
            auctionDescription.text = item.FullDscText;
            bidWindowHeader.text = item.GunTemplate.GunName + " <b>" + currentBid + "$</b>";
        }
        
        /// <summary>
        /// Locks the bid button for the rest of the auction and installs the Back blocker; the
        /// coroutine starts the timer only after the scroll.
        /// </summary>
        public void BeginAuction()
        {
            Debug.Log("Auction started");
            //Init auction two windows
            auctionTimer.text = AuctionTimer.ToString();
            timerImage.fillAmount = 1f;
            btnBid.interactable = false;

            ShowAuctionBubble(new LocalizeConfig("UI_PC/L_PC_AUCTION_BUBBLE_WELCOME"), false);
            browser.SetBackBlocker(ShowAuctionLeaveMessage);
            StartCoroutine(MoveAuctionWindow());
        }

        /// <summary>
        /// Clearing auctionStarted freezes Update while the prompt is open. Yes drops the auction
        /// and goes back; No sets the blocker again and resumes the timers where they stopped.
        /// </summary>
        private void ShowAuctionLeaveMessage()
        {
            auctionStarted = false;
            ManageEvents.ShowPCConfirmWindow.Invoke(
                new LocalizeConfig("UI_PC/L_STOP_AUCTION"),
                () =>
                {
                    Internetz.INSTANCE.RemoveAuction(itemInAuction);
                    browser.Back();
                },
                () =>
                {
                    browser.SetBackBlocker(ShowAuctionLeaveMessage);
                    auctionStarted = true;
                });
        }
        
        /// <summary>
        /// Slides the view to the bottom over half a second, with Lerp clamping i past 1, then
        /// opens the main phase.
        /// </summary>
        private IEnumerator MoveAuctionWindow()
        {
            var pos = scroll.verticalNormalizedPosition;
            var time = 0.5f;
            float i = 0f;
            
            while (i < 1f)
            {
                i += Time.deltaTime/time;
                scroll.verticalNormalizedPosition = Mathf.Lerp(pos, 0f, i);
                yield return null;
            }
            StartAuctionTimer();
        }

        private void StartAuctionTimer()
        {
            auctionStarted = true;
            inAuction = true;
            bidButtons.interactable = true;
        }
        
        /// <summary>
        /// The main timer hands over to StartAuctionCountdown when it reaches zero, and each
        /// expired countdown step calls it again for the next step. Bots may bid in the main phase
        /// and in the countdown before step three.
        /// </summary>
        private void Update()
        {
            if (auctionStarted)
            {
                if (inAuction)
                {
                    currentDuration -= Time.deltaTime;
                    if (currentDuration <= 0f)
                    {
                        currentDuration = 0f;
                        inAuction = false;
                        StartAuctionCountdown();
                    }
                    else
                    {
                        PseudoRandomBiddingByOthers();
                    }
                }
                if (inAuctionCountdown)
                {
                    currentDuration -= Time.deltaTime;
                    if (currentDuration <= 0f)
                    {
                        currentDuration = 0f;
                        inAuctionCountdown = false;
                        StartAuctionCountdown();
                    }
                    else
                    {
                        if (auctionCountdown < 3)
                        {
                            PseudoRandomBiddingByOthers();
                        }
                    }   
                }
                //Update main timer
                timerImage.fillAmount -= 1f / timerFillDuration * Time.deltaTime;
                auctionTimer.text = AuctionTimer.ToString();
            }
        }
        
        /// <summary>
        /// Moves one step on, refills the timer and posts the step's bubble. At step three it
        /// starts AuctionFinished, which clears auctionStarted so Update stops.
        /// </summary>
        private void StartAuctionCountdown()
        {
            Debug.Log("Auction ended, start counting");
            timerAnimator.SetBool("pulsation", true);
            timerFillDuration = Internetz.INSTANCE.auctionCountdownDuration;
            if (auctionCountdown < 3)
            {
                auctionCountdown++;
                currentDuration = countdownDuration;
                timerImage.fillAmount = 1f;
                inAuctionCountdown = true;
                ShowCountdownBubble();
                if (auctionCountdown >= 3)
                {
                    //Auction done
                    StartCoroutine(AuctionFinished());
                }
            }
        }

        /// <summary>
        /// On a successful roll a bot adds 5, 10 or 25 (at 100, a 25 raise gives 125), becomes top
        /// bidder and unlocks the player's buttons; a running countdown restarts.
        /// </summary>
        private void PseudoRandomBiddingByOthers()
        {
            if (UnityEngine.Random.value < Time.deltaTime / approxBidTimeForNPC)
            {
                randomBotBid = bids[UnityEngine.Random.Range(0, bids.Length)];
                currentBid += randomBotBid;
                currentTopBidderName = BidderName();
                LocalizeConfig conf = new LocalizeConfig("UI_PC/L_PC_AUCTION_BUBBLE_BOT_RAISE_BID");
                conf.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue()
                    {Name = "BOT_NAME", Value = currentTopBidderName});
                conf.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue()
                    {Name = "RAISE_BID", Value = randomBotBid.ToString()});
                conf.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue()
                    {Name = "CURRENT_BID", Value = currentBid.ToString()});
                ShowAuctionBubble(conf, false);

                bidButtons.interactable = true;
                //Reset countdown
                if(inAuctionCountdown)
                    ResetAuctionCountdown();
                Debug.Log("NPC " + currentTopBidderName + " bid for " + randomBotBid);
            }
        }
        
        /// <summary>
        /// Re-rolls up to 100 times while the pick has the previous bot's name and surname, so
        /// consecutive bot bids usually differ; after that the repeat is kept.
        /// </summary>
        private string BidderName()
        {
            Client client = clientNames[UnityEngine.Random.Range(0, clientNames.Length)].GetClient();
            if (currentBidder != null)
            {
                int reRollAttempt = 100;
                while (client.Name == currentBidder.Name && client.Surname == currentBidder.Surname && reRollAttempt>0)
                {
                    client = clientNames[UnityEngine.Random.Range(0, clientNames.Length)].GetClient();
                    reRollAttempt--;
                }    
            }
            currentBidder = client;
            return currentBidder.ClientFullName();
        }

        /// <summary>
        /// The new total must fit the player's money: at 100, a 25 bid needs at least 125. Success
        /// locks the bid buttons until a bot outbids, so the player cannot raise twice in a row.
        /// </summary>
        public bool PlayerBid(int playerBid)
        {
            if (currentBid + playerBid <= Player.INSTANCE.Money)
            {
                currentBid += playerBid;
                currentTopBidderName = Player.INSTANCE.Name;
                bidButtons.interactable = false;
                //Reset countdown
                if(inAuctionCountdown)
                    ResetAuctionCountdown();
                Debug.Log("Player bid for " + playerBid);
                return true;
            }
            return false;
        }

        /// <summary>
        /// At step three the text depends on whether anyone bid.
        /// </summary>
        private void ShowCountdownBubble()
        {
            LocalizeConfig locConfig;
            switch (auctionCountdown)
            {
                case 1:
                    locConfig = new LocalizeConfig("UI_PC/L_PC_AUCTION_BUBBLE_GOING_ONCE");
                    break;
                case 2:
                    locConfig = new LocalizeConfig("UI_PC/L_PC_AUCTION_BUBBLE_GOING_TWICE");
                    break;
                case 3:
                    if (currentTopBidderName == "")
                    {
                        locConfig = new LocalizeConfig("UI_PC/L_PC_AUCTION_BUBBLE_GOING_THREE_NO_SUCCESS");
                    }
                    else
                    {
                        locConfig = new LocalizeConfig("UI_PC/L_PC_AUCTION_BUBBLE_GOING_THREE_SUCCESS");
                    }
                    break;
                default:
                    locConfig = new LocalizeConfig("");
                    break;
            }
            locConfig.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue()
                {Name = "GUN_NAME", Value = itemInAuction.GunTemplate.GunName});
            ShowAuctionBubble(locConfig, false);
        }
        
        /// <summary>
        /// Sends the countdown back to step 0 with a full step of time; the main phase is not
        /// resumed.
        /// </summary>
        private void ResetAuctionCountdown()
        {
            currentDuration = countdownDuration;
            inAuctionCountdown = true;
            timerImage.fillAmount = 1f;
            auctionCountdown = 0;
            
        }
        
        /// <summary>
        /// Rounds up, so 0.2 seconds reads 1; shows 0 once step three is reached.
        /// </summary>
        private int AuctionTimer => Mathf.CeilToInt(auctionCountdown < 3 ? currentDuration : 0f);

        /// <summary>
        /// Posts a player bubble with the raise and new total, or the not-enough-money text.
        /// </summary>
        public void Bid(int bidAmount)
        {
            var bidString = bidAmount.ToString();
            LocalizeConfig locConfig;
            if(PlayerBid(bidAmount))
            { 
                locConfig = new LocalizeConfig("UI_PC/L_PC_AUCTION_BUBBLE_PLAYER_RAISE_BID");
                locConfig.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue()
                    {Name = "RAISE_BID", Value = bidString});
                locConfig.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue()
                    {Name = "CURRENT_BID", Value = currentBid.ToString()});
            }
            else
            {
                locConfig = new LocalizeConfig("UI_PC/L_PC_AUCTION_BUBBLE_PLAYER_NO_MONEY");
            }
            ShowAuctionBubble(locConfig, true);
        }
        /// <summary>
        /// Forcing a canvas update makes the layout include the new bubble before the log is
        /// scrolled to its bottom.
        /// </summary>
        private void ShowAuctionBubble(LocalizeConfig config, bool player)
        {
            AuctionTextBubble bubble;
            if(player)
                bubble = playerBubblePool.GetObj(auctionBidBubblesContainer);
            else
                bubble = auctioneerBubblePool.GetObj(auctionBidBubblesContainer);
            bubble.transform.SetAsLastSibling();
            bubble.SetBubble(config);
            Canvas.ForceUpdateCanvases();
            auctionBidWindow.verticalNormalizedPosition = 0f;
        }
        
        /// <summary>
        /// Clearing auctionStarted first stops Update and keeps OnDisable from removing the auction
        /// again; the window closes 3 seconds after the winner is settled.
        /// </summary>
        private IEnumerator AuctionFinished()
        {
            //Lock the window
            auctionStarted = false;
            bidButtons.interactable = false;
            timerAnimator.SetBool("pulsation", false);
            //Assign gun
            CheckAuctionWinner();
            browser.RemoveBackBlocker(ShowAuctionLeaveMessage);
            Internetz.INSTANCE.RemoveAuction(itemInAuction);
            
            yield return new WaitForSeconds(3f);
            //Close auction
            Debug.Log("Counting finished, auction closing");
            closeAuctionWindow?.Invoke();
        }
        /// <summary>
        /// A player win buys the item at currentBid; any other result raises the overbid event for
        /// the item.
        /// </summary>
        private void CheckAuctionWinner()
        {
            if (currentTopBidderName == Player.INSTANCE.Name)
            {
                itemInAuction.AuctionWon(currentBid);
            }
            else
            {
                Internetz.INSTANCE.OnPlayerOverbidden.Invoke(itemInAuction);
            }
        }
        
        /// <summary>
        /// Drops the auction from Internetz only if it was still running.
        /// </summary>
        private void OnDisable()
        {
            auctioneerBubblePool.SetPooledActive(false);
            playerBubblePool.SetPooledActive(false);
            if (auctionStarted)
            {
                Internetz.INSTANCE.RemoveAuction(itemInAuction);
            }
            scroll.enabled = true;
            browser.RemoveBackBlocker(ShowAuctionLeaveMessage);
        }
    }
}
