/*
 * Runs an auction in which the player sells a gun to bots. SetupWindow loads the gun and picks a
 * random duration. StartAuction reads the player's minimum price, plans a hidden ceiling near the
 * gun's value and splits the gap into equal, evenly timed bot raises. Update either lets a failed
 * auction run out or plays the raises until the timer ends, then runs a three-step countdown with
 * no further bids. The ending message carries a close callback that raises
 * ManageEvents.AuctionFinished, and for a sale the callback first records the price and buyer on
 * the gun's quest.
 */
using System.Collections;
using Quests;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using I2.Loc;

namespace UserInterface
{
    public class PlayerAuctionWindow : MonoBehaviour
    {
        [SerializeField] private ScrollRect scroll;
        [SerializeField] private Image gunImage;
        [SerializeField] private TextMeshProUGUI gunName;
        [SerializeField] private TMP_InputField gunPrice;
        [SerializeField] private TextMeshProUGUI auctionDescription;
        [SerializeField] private ScrollRequestTab mainSellWindow;
        
        [Header("Bid Window")]
        [SerializeField] private LocalizationParamsManager bidWindowHeaderParams;
        [SerializeField] private GameObject auctioneerBubblePrefab;
        [SerializeField] private GameObject bidderBubblePrefab;
        [SerializeField] private TextMeshProUGUI auctionTimer;
        [SerializeField] private Image timerImage;
        [SerializeField] private ScrollRect auctionBidWindow;
        [SerializeField] private RectTransform auctionBidBubblesContainer;
        [SerializeField] private Animator timerAnimator;
        [SerializeField] private ClientSet[] clientNames;

        private ComponentPool<AuctionTextBubble> auctioneerBubblePool;
        private ComponentPool<AuctionTextBubble> bidderBubblePool;
        private Client currentBidder;
        private Gun currentGun;
        
        private bool inAuction;
        private bool inAuctionCountdown;
        /// <summary>
        /// Set when the plan leaves no room to raise; Update then skips bots and the countdown.
        /// </summary>
        private bool auctionFailed;
        private string currentTopBidderName = "";
        
        private float countdownDuration = 5f;
        private float failedAuctionDuration = 10f;
        private float timerFillDuration;
        private float currentDuration;
        /// <summary>
        /// Seconds between planned raises; currentBidCooldown is the remaining-time mark for the
        /// next one.
        /// </summary>
        private float bidCooldown;
        private float currentBidCooldown;
        
        private int auctionCountdown;
        private int maxSellPrice;
        /// <summary>
        /// The player's minimum price, then reused as the running bid that each raise increases and
        /// the sale records.
        /// </summary>
        private int startingPrice;
        private int bidValue;

        private void Awake()
        {
            auctioneerBubblePool = new ComponentPool<AuctionTextBubble>(auctioneerBubblePrefab);
            bidderBubblePool = new ComponentPool<AuctionTextBubble>(bidderBubblePrefab);
        }
        
        /// <summary>
        /// Sets the timers, so it must run before StartAuction; integer Random.Range excludes 40,
        /// giving 20 to 39 seconds.
        /// </summary>
        public void SetupWindow(Gun gun)
        {
            inAuction = false;
            scroll.enabled = false;
            var duration = Random.Range(20, 40);

            timerFillDuration = duration;
            currentDuration = duration;
            timerImage.fillAmount = 1f;
            auctionCountdown = 0;
            currentGun = null;

            currentGun = gun;
            gunImage.sprite = gun.mTemplate.UISprite;
            gunName.text = gun.GunName;
            auctionDescription.text = gun.mTemplate.GunDescription;
            gunPrice.text = "";
        }
        
        public void StartAuction()
        {
            if (currentGun == null)
            {
                return;
            }

            if (!int.TryParse(gunPrice.text, out startingPrice))
            {
                ManageEvents.ShowPCInformationWindow.Invoke(new LocalizeConfig("UI_PC/L_PLAYER_GUN_SELL_NO_PRICE"), null);
                return;
            }
            
            // Gun value scaled by 0.85 to 1.15, then truncated: 1000 times 1.1 gives 1100.
            maxSellPrice = (int)((1f + Random.Range(-0.15f, 0.15f)) * currentGun.GunValue);
            auctionFailed = maxSellPrice <= startingPrice;
            var biddingSteps = Random.Range(10, 15);
            // The integer division truncates before rounding: a gap of 605 over 12 steps gives 50.
            // A gap smaller than the step count gives 0 and fails the auction.
            bidValue = Mathf.RoundToInt((maxSellPrice - startingPrice) / biddingSteps);
            if (bidValue < 1)
            {
                auctionFailed = true;
            }
            // Snaps the ceiling to whole steps so the last raise lands on it: 500 + 12 * 50 =
            // 1100.
            maxSellPrice = startingPrice + biddingSteps * bidValue;
            // One spare gap: a 26 second auction with 12 steps raises every 2 seconds, from 24
            // seconds left down to 2.
            bidCooldown = currentDuration / (biddingSteps + 1);
            currentBidCooldown = currentDuration - bidCooldown;
            failedAuctionDuration = 10f;
            bidWindowHeaderParams.SetParameterValue("GUN_NAME", currentGun.GunName);
            bidWindowHeaderParams.SetParameterValue("MIN_PRICE", gunPrice.text);
            
            LocalizeConfig locConfig = new LocalizeConfig("UI_PC/L_PLAYER_GUN_SELL_WELCOME");
            locConfig.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue()
                    {Name = "GUN_NAME", Value = currentGun.GunName});
            locConfig.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue()
                    {Name = "MIN_PRICE", Value = startingPrice.ToString()});
            ShowAuctionBubble(locConfig, false);
            StartCoroutine(MoveAuctionWindow());
        }

        /// <summary>
        /// Timing and raises begin only after the half-second scroll.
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
            inAuction = true;
        }

        /// <summary>
        /// A failed auction shows the failure bubble once failedAuctionDuration runs out, with the
        /// ending message 3 seconds later. Since durations are at least 20 seconds, the main timer
        /// never reaches zero first. Otherwise each expired 5 second step calls
        /// StartAuctionCountdown again.
        /// </summary>
        private void Update()
        {
            if (inAuction)
            {
                currentDuration -= Time.deltaTime;
                auctionTimer.text = AuctionTimer.ToString();
                timerImage.fillAmount -= 1f / timerFillDuration * Time.deltaTime;
                if (auctionFailed)
                {
                    failedAuctionDuration -= Time.deltaTime;
                    if (failedAuctionDuration <= 0f)
                    {
                        inAuction = false;
                        failedAuctionDuration = 0f;
                        ShowAuctionBubble(new LocalizeConfig("UI_PC/L_AUCTION_FAILED"), false);
                        StartCoroutine(ShowEndingMessage(new LocalizeConfig("UI_PC/L_FAILED_ACTION_MESSAGE"), 3));
                    }
                }
                else if (currentDuration <= 0f)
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
                auctionTimer.text = AuctionTimer.ToString();
                timerImage.fillAmount -= 1f / timerFillDuration * Time.deltaTime;
                if (currentDuration <= 0f)
                {
                    currentDuration = 0f;
                    inAuctionCountdown = false;
                    StartAuctionCountdown();
                }
            }
        }
        
        private int AuctionTimer => Mathf.CeilToInt(currentDuration);

        /// <summary>
        /// Raises are set by time, not chance: each time the remaining time passes the mark, the
        /// mark moves back by bidCooldown and a new bot raises by bidValue.
        /// </summary>
        private void PseudoRandomBiddingByOthers()
        {
            if (currentDuration < currentBidCooldown)
            {
                currentBidCooldown -= bidCooldown;
                startingPrice += bidValue;
                currentTopBidderName = BidderName();
                LocalizeConfig conf = new LocalizeConfig("UI_PC/L_PC_AUCTION_BUBBLE_BOT_RAISE_BID");
                conf.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue()
                    {Name = "BOT_NAME", Value = currentTopBidderName});
                conf.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue()
                    {Name = "RAISE_BID", Value = bidValue.ToString()});
                conf.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue()
                    {Name = "CURRENT_BID", Value = startingPrice.ToString()});
                ShowAuctionBubble(conf, true);
            }
        }
        /// <summary>
        /// Up to 100 re-rolls avoid the previous bot's name and surname; clientNames must not be
        /// empty.
        /// </summary>
        private string BidderName()
        {
            Client client = clientNames[Random.Range(0, clientNames.Length)].GetClient();
            if (currentBidder != null)
            {
                int reRollAttempt = 100;
                while (client.Name == currentBidder.Name && client.Surname == currentBidder.Surname && reRollAttempt>0)
                {
                    client = clientNames[Random.Range(0, clientNames.Length)].GetClient();
                    reRollAttempt--;
                }    
            }
            currentBidder = client;
            return currentBidder.ClientFullName();
        }
        
        /// <summary>
        /// The AuctionFinished call is appended after the caller's callback, so it runs second, or
        /// alone if none was given.
        /// </summary>
        private IEnumerator ShowEndingMessage(LocalizeConfig messageConfig, int waitTime = 0,
            UnityAction onCloseMessage = null)
        {
            yield return new WaitForSeconds(waitTime);
            onCloseMessage += () => { ManageEvents.AuctionFinished.Invoke(); };
            ManageEvents.ShowPCInformationWindow.Invoke(messageConfig, onCloseMessage);
        }
        
        /// <summary>
        /// With no bids in the countdown, it always runs its three steps without a restart.
        /// </summary>
        private void StartAuctionCountdown()
        {
            Debug.Log("Auction ended, start counting");
            timerAnimator.SetBool("pulsation", true);
            timerFillDuration = countdownDuration;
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
        /// Only a non-failed auction reaches the countdown, so step three always uses the success
        /// text.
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
                    locConfig = new LocalizeConfig("UI_PC/L_PC_AUCTION_BUBBLE_GOING_THREE_SUCCESS");
                    break;
                default:
                    locConfig = new LocalizeConfig("");
                    break;
            }
            locConfig.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue()
                {Name = "GUN_NAME", Value = currentGun.GunName});
            ShowAuctionBubble(locConfig, false);
        }
        
        private void ShowAuctionBubble(LocalizeConfig config, bool bidder)
        {
            AuctionTextBubble bubble;
            if(bidder)
                bubble = bidderBubblePool.GetObj(auctionBidBubblesContainer);
            else
                bubble = auctioneerBubblePool.GetObj(auctionBidBubblesContainer);
            bubble.transform.SetAsLastSibling();
            bubble.SetBubble(config);
            Canvas.ForceUpdateCanvases();
            auctionBidWindow.verticalNormalizedPosition = 0f;
        }
        
        /// <summary>
        /// The success message's close callback passes the final bid and the last bot's name to the
        /// gun's quest.
        /// </summary>
        private IEnumerator AuctionFinished()
        {
            inAuctionCountdown = false;
            timerAnimator.SetBool("pulsation", false);
            
            yield return new WaitForSeconds(1f);
            StartCoroutine(ShowEndingMessage(new LocalizeConfig("UI_PC/L_AUCTION_SUCCESSFUL_MESSAGE"), 0, 
                () => { currentGun.mQuest.GunSoldToBuyer(startingPrice, currentTopBidderName); }));
        }
        
        /// <summary>
        /// Clears the phase flags so Update does nothing until the next sale starts.
        /// </summary>
        private void OnDisable()
        {
            auctioneerBubblePool.SetPooledActive(false);
            bidderBubblePool.SetPooledActive(false);
            currentGun = null;
            inAuction = false;
            inAuctionCountdown = false;

            timerImage.fillAmount = 1f;
            scroll.enabled = false;
            timerImage.fillAmount = 1f;
            gunImage.sprite = null;
            gunName.text = "";
            auctionDescription.text = "";
        }
    }
}
