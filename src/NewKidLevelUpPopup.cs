/*
 * Plays the level-up sequence for the New Kid hero as a chain of tween callbacks. Init computes
 * the stats at the new level and shows the previous level's values. The popup scales in, then
 * shakes, then drains the level bar, then punches the level text, where the number flips to the
 * new level and the ribbon drops in. After that, health counts up and then damage counts up. Each
 * step starts from the completion callback of the one before, so reordering or removing a callback
 * breaks the rest of the chain.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Used to display the New Kid level up popup.
    /// </summary>
    public class NewKidLevelUpPopup : Popup
    {
        public RectTransform parent;
        public NumericTextAnimator healthStatTxt;
        public NumericTextAnimator damageStatTxt;
        public DragonFireText healthStatTitle;
        public DragonFireText healthStatUpgradeTxt;
        public DragonFireText attackStatTitle;
        public DragonFireText damageStatUpgradeTxt;
        public DragonFireText levelTxt;
        public Image levelFill;
        public Transform levelStarBackground;
        public Transform poster;
        public Transform levelUpRibbon;
        public Transform levelCharacter;
        public NewKidLevelUpHero heroAvatar;
        public Transform barParticles;
        public Transform targetBarParticles;
        public Transform bigFlash;
        public Transform bigStars;
        public GameObject smallFlash;

        int newLevel;
        int health;
        int damage;
        int healthUpgrade;
        int damageUpgrade;
        /// <summary>
        /// Elapsed time fed by OnLevelTextUpdate. It is reset in OnLevelBarComplete just before the
        /// level text tween starts.
        /// </summary>
        float totalTime;
        /// <summary>
        /// Makes the look-down pose and the ribbon drop start only once.
        /// </summary>
        bool triggerFlag;

        /// <summary>
        /// Only an int payload, the new level, starts the sequence.
        /// </summary>
        public override void OnActivate(object data)
        {
            if (data is int)
            {
                Init((int)data);
            }
        }

        private void Init(int newLevel)
        {
            this.newLevel = newLevel;
            // Uses card config id 1 and applies the player's level to it, so the character config
            // holds the stats at the new level.
            CardConfig newKid = CardConfigs.GetCardById(1);
            Card newKidCard = new Card(newKid);
            newKidCard.ApplyPlayerLevelToHero(ClientMetaGame.MetaPlayer);

            healthUpgrade = PlayerConfig.experienceConfig.GetPlayerHealthLevelUpAmount(newLevel);
            damageUpgrade = PlayerConfig.experienceConfig.GetPlayerDamageLevelUpAmount(newLevel);

            DragonFireSound.PlaySoundEvent(this, "Play_Levelup_Appear");

            if (newKidCard.config != null)
            {
                health = newKidCard.characterConfig.health.value;
                damage = newKidCard.characterConfig.damage.value;

                // Subtracting this level's gain gives the previous values to count up from. For
                // example, a leveled health of 120 with a gain of 20 shows 100 and later animates
                // to 120. If config is null, health and damage keep whatever the fields already
                // held.
                health -= healthUpgrade;
                damage -= damageUpgrade;
            }

            healthStatTitle.Text = LocalizationManager.Instance.GetText("DF_POPUP_LVLUP_HEALTH");
            attackStatTitle.Text = LocalizationManager.Instance.GetText("DF_POPUP_LVLUP_ATTACK");

            healthStatTxt.text.Text = "" + health;
            damageStatTxt.text.Text = "" + damage;
            healthStatUpgradeTxt.Text = "+" + healthUpgrade;
            damageStatUpgradeTxt.Text = "+" + damageUpgrade;

            // The upgrade labels start invisible and are punched in after their stat finishes
            // counting.
            healthStatUpgradeTxt.transform.localScale = Vector3.zero;
            damageStatUpgradeTxt.transform.localScale = Vector3.zero;
            levelFill.fillAmount = 1f;
            // The bar starts full with the old level shown; the new number appears partway through
            // the text punch.
            levelTxt.Text = "" + (newLevel - 1);
            levelUpRibbon.gameObject.SetActive(false);

            // From() scales the panel up from zero to its current scale over 0.2 s, then the shake
            // step begins.
            parent.transform.DOScale(new Vector3(0f, 0f, 0f), 0.2f).From().SetEase(Ease.InOutCirc).OnComplete(OnDisplayPopupComplete);

            Messenger.Broadcast("NewKidLevelUp");
        }

        /// <summary>
        /// Editor context-menu entry that replays the sequence with the player's current level.
        /// </summary>
        [ContextMenu("Test animation")]
        void TestAnimation()
        {
            Init(ClientMetaGame.MetaPlayer.Level);
        }

        private void OnDisplayPopupComplete()
        {
            AnimationUtility.PunchScale(parent.transform, 0f, -0.5f, 1f, OnDisplayShakePopupComplete);
            AnimationUtility.PunchScale(levelCharacter.transform, 0f, 0.2f, 1f);
        }

        private void OnDisplayShakePopupComplete()
        {
            AnimateLevelBar();
        }

        private void AnimateLevelBar()
        {
            DragonFireSound.PlaySoundEvent(this, "Play_Exp_Bar_Sequence");

            // The fill drains from 1 to 0 over 2 s while the star background spins one full turn
            // in the same time.
            levelFill.DOFillAmount(0f, 2f).OnComplete(OnLevelBarComplete).OnUpdate(OnLevelBarUpdate);
            totalTime = 0f;
            levelStarBackground.DORotate(new Vector3(0f, 0f, -360f), 2f, RotateMode.LocalAxisAdd).SetEase(Ease.InCirc);
            barParticles.gameObject.SetActive(true);
            heroAvatar.SetOverridenAnimation(Unit.State.Spawning, "LevelUp_LookUp");
        }

        void OnLevelBarUpdate()
        {
            Vector3 particlePos = levelFill.transform.position;
            Vector3[] corners = new Vector3[4];
            // GetWorldCorners returns bottom-left, top-left, top-right and bottom-right, so index
            // 0 and index 2 give the bar's left and right x edges.
            levelFill.rectTransform.GetWorldCorners(corners);

            // The particle follows the fill edge. With edges at x 100 and 500 and a fill of 0.25,
            // the particle sits at x 200.
            particlePos.x = Mathf.Lerp(corners[0].x, corners[2].x, levelFill.fillAmount);

            barParticles.transform.position = particlePos;
            targetBarParticles.position = levelStarBackground.position;
        }

        private void OnLevelBarComplete()
        {
            float time = 1f;
            float delay = 0f;
            AnimationUtility.PunchScale(levelStarBackground.transform, delay, -0.5f, time);
            AnimationUtility.ShakePosition(levelTxt.transform, time, 10f, 10);
            // Only this punch chains to the next step, and its per-frame update drives the level
            // number and the ribbon timing.
            Tweener tween = AnimationUtility.PunchScale(levelTxt.transform, delay, -0.5f, time, OnLevelTxtComplete);
            tween.OnUpdate(OnLevelTextUpdate);
            totalTime = 0f;

            AnimationUtility.ShakePosition(parent, 1f, 10f, 10);
            barParticles.gameObject.SetActive(false);
            bigFlash.gameObject.SetActive(true);
            bigStars.gameObject.SetActive(true);

            MenuManager.instance.ShowParticleEffect("NewKidLevelUp_SmallFlashFXUI", levelStarBackground, this);
            DragonFireSound.PlaySoundEvent(this, "Play_Levelup_Jingle");
        }

        /// <summary>
        /// Runs on each update of the level text punch. It swaps in the new level number from 0.25
        /// s onward and starts the ribbon and the look-down pose once at 0.1 s.
        /// </summary>
        void OnLevelTextUpdate()
        {
            totalTime += Time.deltaTime;

            if (totalTime >= 0.25f)
            {
                levelTxt.Text = newLevel.ToString();
            }

            if (totalTime >= 0.1f && !triggerFlag)
            {
                heroAvatar.SetOverridenAnimation(Unit.State.EnteringLevel, "LevelUp_LookDown");
                triggerFlag = true;
                levelUpRibbon.gameObject.SetActive(true);

                float time = 0.1f;
                // The ribbon slides in from 600 units below over 0.1 s, and the punch is delayed
                // by that same time so it starts when the slide ends.
                levelUpRibbon.DOLocalMove(new Vector3(0, -600, 0), time, false).From();
                levelUpRibbon.DOPunchPosition(new Vector3(0, 50, 0), 1f, 5, 1f, false).SetDelay(time);
            }
        }

        private void OnLevelTxtComplete()
        {
            float time = 1f;
            DragonFireSound.PlaySoundEvent(this, "Play_Health_Bar_Sequence");

            // Counts health from the old value to the new one over 1 s, then continues the chain.
            healthStatTxt.Animate(health, health + healthUpgrade, time, 0f, OnAnimationHealthTextComplete, () => DragonFireSound.PlaySoundEvent(this, "Play_Health_Up"));
            // The poster shakes for twice the count time.
            AnimationUtility.ShakePosition(poster, time + time, 10f, 2);
        }

        private void OnAnimationHealthTextComplete()
        {
            float time = 1f;
            float delay = 1f;

            AnimationUtility.PunchScaleIn(healthStatUpgradeTxt.transform, 0f);

            // Damage waits 1 s before counting, and the poster shake is delayed by the same second
            // so both start together.
            damageStatTxt.Animate(damage, damage + damageUpgrade, time, delay, OnAnimationDamageTextComplete, () => DragonFireSound.PlaySoundEvent(this, "Play_Attack_Up"));
            AnimationUtility.ShakePosition(poster, time + time, 10f, 2).SetDelay(delay);
        }

        private void OnAnimationDamageTextComplete()
        {
            AnimationUtility.PunchScaleIn(damageStatUpgradeTxt.transform, 0f);
            // Returns the hero to its idle level-up pose once the last stat has finished.
            heroAvatar.SetOverridenAnimation(Unit.State.Standing, "Idle_LevelUp");
        }

        public void Close()
        {
            // Plays the exit sound and closes the popup right away, whatever step the sequence has
            // reached.
            DragonFireSound.PlaySoundEvent(this, "Play_Levelup_Exit");
            Pop();
        }
    }
}
