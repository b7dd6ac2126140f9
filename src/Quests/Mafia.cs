/*
 * Moves the mafia storyline through an ordered list of steps, found by the CurrentProgress ID, and
 * runs a shakedown cycle driven by counting finished quests. Each finished quest either raises the
 * step counter or, for a shakedown job, settles the payment, and it may advance the step. Once
 * shakedowns have started, it also raises TimerOnShakedown, which sets off the request, special
 * offer and overdue letters and the trash-spawning flag. Mail buttons reach the public handlers
 * through commands registered in Awake, and Save and SetTo copy the counters and flags to and from
 * PlayerData. The static wrappers do nothing while no instance exists.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Quests
{
    //Mafia is a special entity that monitors finished quests. After some time mafia requests a shakedown. If the player doesn't pay
    //in time, mafia sends an overdue warning and aggresive trash enemies spawn. If the player made a deal, mafia sends a special offer.
    public class Mafia : MonoBehaviour
    {
        public static Mafia INSTANCE;

        [Header("Configuration")]
        [SerializeField]
        private List<Step> Steps = new List<Step>();
        /// <summary>
        /// The number of finished quests counted by TimerOnShakedown before the shakedown request,
        /// or the special offer, goes out.
        /// </summary>
        [SerializeField]
        private int ShakedownFrequency = 5;
        /// <summary>
        /// Further finished quests after the request before the overdue letter is sent. With the
        /// defaults the overdue point is 5 + 2 = 7.
        /// </summary>
        [SerializeField]
        private int ShakedownOverdueDelay = 2;
        /// <summary>
        /// Taken from the player only when PayShakedown gets argument 0.
        /// </summary>
        [SerializeField]
        private int ShakedownMoney = 400;

        /// <summary>
        /// CurrentProgress holds a step ID. An empty or unknown value makes CurrentStep fall back
        /// to the first step.
        /// </summary>
        [Header("Runtime")]
        [SerializeField]
        private string CurrentProgress = "";

        [SerializeField]
        private Mail ShakedownRequest;
        [SerializeField]
        private Mail ShakedownOverdue;
        [SerializeField]
        private Mail SpecialOffer;

        /// <summary>
        /// Counts Normal quests finished since the last step advance; AdvanceProgress and
        /// ResetProgress set it back to zero.
        /// </summary>
        [SerializeField]
        private int QuestsFinishedSinceLastStep;
        /// <summary>
        /// Counts finished quests since shakedowns started or were last paid for, and only grows
        /// while IsStarted is true.
        /// </summary>
        [SerializeField]
        private int TimerOnShakedown;
        [SerializeField]
        private bool IsStarted;
        [SerializeField]
        private bool IsFinished;
        [SerializeField]
        private bool IsDealMade;

        [SerializeField]
        private Step DEV_SetProgress;

        /// <summary>
        /// Checks if player has been too late on shakedown payment and the trash is waiting for him on the map.
        /// </summary>
        public bool IsTrashSpawning 
        {
            get
            {
                // Uses >=, so with the defaults 5 and 2 the flag turns on at 7 and stays on beyond
                // that until a payment or special offer resets the timer.
                return TimerOnShakedown >= ShakedownFrequency + ShakedownOverdueDelay;
            }
        }

        public Step CurrentStep
        {
            get
            {
                // Looked up by ID on every read. Steps must hold at least one step, or the
                // fallback throws.
                foreach(Step s in Steps)
                {
                    if (s.ID == CurrentProgress) return s;
                }

                return Steps[0];
            }
        }

        private void Awake()
        {
            // Only the first instance becomes INSTANCE and registers the event listener and the
            // mail commands; later instances disable themselves. Internetz.INSTANCE must already
            // exist at this point.
            if (INSTANCE == null)
            {
                INSTANCE = this;
                Internetz.INSTANCE.OnQuestFinished.AddListener(OnQuestFinished);

                Mail.REGISTER_COMMAND("AdvanceMafia", AdvanceProgress);
                Mail.REGISTER_COMMAND("StartShakedowns", StartShakedowns);
                Mail.REGISTER_COMMAND("EndShakedowns", EndShakedowns);
                Mail.REGISTER_COMMAND("PayShakedown", PayShakedown);
                Mail.REGISTER_COMMAND("TakeSpecialOffer", TakeSpecialOffer);
            }
            else
            {
                Debug.LogError(string.Format("Duplicate: {0}!", this));
                this.enabled = false;
            }
        }

        /// <summary>
        /// Returns false with a null step when no instance exists.
        /// </summary>
        public static bool GET_CURRENT_STEP(out Step step)
        {
            if(INSTANCE != null)
            {
                step = INSTANCE.CurrentStep;
                return true;
            }
            step = null;
            return false;
        }

        public static void RESET_PROGRESS()
        {
            if (INSTANCE != null) INSTANCE.ResetProgress();
        }

        public static bool IS_SPAWNING_TRASH()
        {
            if (INSTANCE != null)
            {
                if (INSTANCE.IsTrashSpawning) return true;
            }
            return false;
        }

        public static void SAVE(Save.PlayerData s)
        {
            if (INSTANCE != null) INSTANCE.Save(s);
        }

        public static void SET_TO(Save.PlayerData s)
        {
            if (INSTANCE != null) INSTANCE.SetTo(s);
        }

        public void ResetProgress()
        {
            CurrentProgress = Steps[0].ID;
            QuestsFinishedSinceLastStep = 0;
            IsStarted = false;
            IsFinished = false;
            IsDealMade = false;
            TimerOnShakedown = 0;
        }

        private void SetTo(Save.PlayerData s)
        {
            CurrentProgress = s.CurrentProgress;

            Step check = null;
            foreach(Step step in Steps)
            {
                if(step.ID == CurrentProgress)
                {
                    check = step;
                }
            }

            // An ID not found in Steps is replaced by the first step's ID, while the counters and
            // flags are still loaded from the save.
            if(check == null)
            {
                Debug.LogWarning("Invalid mafia step id in save file: " + s.CurrentProgress + "!");
                CurrentProgress = Steps[0].ID;
            }

            QuestsFinishedSinceLastStep = s.QuestsFinishedSince;
            TimerOnShakedown = s.TimerOnShakedown;
            IsStarted = s.IsStarted;
            IsFinished = s.IsFinished;
            IsDealMade = s.IsDealMade;
        }

        public void Save(Save.PlayerData s)
        {
            s.CurrentProgress = CurrentProgress;
            s.QuestsFinishedSince = QuestsFinishedSinceLastStep;
            s.TimerOnShakedown = TimerOnShakedown;
            s.IsStarted = IsStarted;
            s.IsFinished = IsFinished;
            s.IsDealMade = IsDealMade;
        }

        private void OnQuestFinished(Quest q)
        {
            // Normal quests move the step counter. A finished shakedown job counts as payment, and
            // argument 1 resets the timer without taking any money.
            if(q.mQuestID == QuestID.Normal)
            {
                QuestsFinishedSinceLastStep++;
            }
            else if (q.mQuestID == QuestID.MafiaShakedown)
            {
                Debug.Log("Player finished work on a shakedown job");
                PayShakedown(1);
            }

            // Checked after the counter update, so the quest that reaches the step's wait target
            // advances the step in the same call.
            if (CurrentStep.IsWaitingDone(QuestsFinishedSinceLastStep))
            {
                AdvanceProgress(0);
            }

            //Mafia was started so there are reocurring shakedowns from mafia.
            if (IsStarted)
            {
                // Counted after any payment above, so finishing a shakedown job leaves the timer
                // at 1.
                TimerOnShakedown++;

                //Send letter about shakedown
                if (TimerOnShakedown == ShakedownFrequency)
                {
                    Debug.Log("Time on shakedown reached limit");
                    //If mafia was finished player had a chance to get a good deal
                    if (IsFinished && IsDealMade)
                    {
                        PlayerLetter letter = new PlayerLetter(SpecialOffer);
                        Player.INSTANCE.ReceiveLetter(letter);
                        TimerOnShakedown = 0;
                    }
                    else if(IsFinished == false)
                    {
                        PlayerLetter letter = new PlayerLetter(ShakedownRequest);
                        Player.INSTANCE.ReceiveLetter(letter);
                    }
                }

                //Send overdue warning.
                if (TimerOnShakedown == ShakedownFrequency + ShakedownOverdueDelay)
                {
                    Debug.Log("Time on shakedown reached warning, trash will spawn on scene load");
                    PlayerLetter letter = new PlayerLetter(ShakedownOverdue);
                    Player.INSTANCE.ReceiveLetter(letter);
                }
            }
        }

        /// <summary>
        /// Sets IsStarted before advancing the step, then calls the RefreshMail command directly.
        /// That command must already be registered, because the dictionary indexer throws for a
        /// missing key.
        /// </summary>
        public bool StartShakedowns(int i)
        {
            Debug.Log("Mafia is starting shakedowns.");
            IsStarted = true;
            AdvanceProgress(i);
            //Easiest way to refresh mail gui state
            Mail.MAIL_COMMANDS["RefreshMail"](i);

            return true;
        }

        public bool EndShakedowns(int i)
        {
            Debug.Log(string.Format("Mafia quest line finished, player choice: {0}.", i));
            // Argument 0 records that the player refused the deal; any other value records a deal.
            if (i == 0) IsDealMade = false;
            else IsDealMade = true;

            IsFinished = true;
            return true;
        }

        public bool PayShakedown(int i)
        {
            Debug.Log(string.Format("Player pays shakedown, choice: {0}.", i));
            // Only argument 0 charges ShakedownMoney. Every call resets the timer, which ends the
            // overdue and trash state.
            if (i == 0) Player.INSTANCE.Money -= ShakedownMoney;
            TimerOnShakedown = 0;

            return true;
        }

        public bool TakeSpecialOffer(int i)
        {
            Debug.LogWarning("Should spawn well paying quest.");
            return true;
        }

        /// <summary>
        /// The loop stops one short of the last step, so on the final step nothing changes and
        /// false is returned. Otherwise the counter is set to zero, the next step's ID is stored
        /// and OnAdvance runs on that new step, since CurrentStep now finds it.
        /// </summary>
        public bool AdvanceProgress(int j)
        {
            //Check for progress in array. The 'last' step is the finishing one.
            for (int i = 0; i < Steps.Count - 1; i++)
            {
                if(Steps[i] == CurrentStep)
                {
                    QuestsFinishedSinceLastStep = 0;
                    CurrentProgress = Steps[i + 1].ID;
                    CurrentStep.OnAdvance();
                    return true;
                }
            }

            return false;
        }

        public int TimeRemainingUntilAdvance()
        {
            // A negative wait marks a step that does not advance by quest count, reported as -1.
            // Otherwise a wait of 3 with 1 quest done gives 2.
            if (CurrentStep.WaitForANumberOfQuests < 0)
            {
                return -1;
            }

            return CurrentStep.WaitForANumberOfQuests - QuestsFinishedSinceLastStep;
        }

        public int TimeRemainingUntilShakedown()
        {
            // Clamped to 0..100. With frequency 5 and timer 3 this gives 2, and it gives 0 once
            // the request point has passed.
            return Mathf.Clamp(ShakedownFrequency - TimerOnShakedown, 0, 100);
        }

        public int TimeRemainingUntilTrashing()
        {
            // With the defaults and timer 3 this gives 5 + 2 - 3 = 4.
            return Mathf.Clamp(ShakedownFrequency + ShakedownOverdueDelay - TimerOnShakedown, 0, 100);
        }

        public override string ToString()
        {
            return string.Format("Mafia. Status: Progress: {0}, Quests since: {1}, Shakedown timer: {2}, toggles: {3}, {4}, {5}.", 
                CurrentProgress, QuestsFinishedSinceLastStep, TimerOnShakedown, IsStarted, IsFinished, IsDealMade);
        }
    }
}
