/*
 * Types text into a dialog bubble one character at a time and splits long messages into pages,
 * with the dialog's Spine character and bubble shown or hidden around it. CSDialog owns the state:
 * switching to Show starts the SetText coroutine on CSManager.Instance, which consumes
 * Message.Text as it goes. Each page ends in Pause, at a '|' marker, when the bubble overflows, or
 * at the end of the text, and Pause shows the next button. CSDialogPrefabFields toggles the scene
 * objects and the animations, and keeps a static record of the last after-dialog animation so
 * later pause and resume calls can reach it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Animation settings for one dialog character. PauseOnDialogPause is read when a page pauses,
    /// and the AfterDialogEnd fields are read by CSDialogPrefabFields.SetActive when a CharToChar
    /// dialog is disabled.
    /// </summary>
    public class CSCharacterAnimation
    {
        public string AnimationName = "Idle_Down";
        public SkeletonDataAsset SkeletonData;
        public readonly int ReferenceHeight = 103;
        public readonly int ReferencePosY = -365;
        public bool LoopAnimation = false;
        public bool PauseOnDialogPause = true;

        public bool CharacterActiveAfterDialogEnd = false;
        public bool AnimateAfterDialogEnd = false;
        public string AnimationNameAfterDialogEnd = "Idle_Down";
        public bool LoopAnimationAfterDialogEnd = false;
    }

    /// <summary>
    /// String constants, most spelled the same as CSCharacterAnimation or CSDialog members, so
    /// settings can be looked up by member name.
    /// </summary>
    public class CSDefiniton
    {
        public static readonly string Position = "Position";
        public static readonly string LocalizationKey = "LocalizationKey";        
        public static readonly string SkeletonData = "SkeletonData";
        public static readonly string AnimationName = "AnimationName";
        public static readonly string TypingDelay = "TypingDelay";
        public static readonly string Type = "Type";   
        public static readonly string LoopAnimation = "LoopAnimation";
        public static readonly string PauseOnDialogPause = "PauseOnDialogPause";

        public static readonly string CharacterActiveAfterDialogEnd = "CharacterActiveAfterDialogEnd";
        public static readonly string AnimateAfterDialogEnd = "AnimateAfterDialogEnd";
        public static readonly string AnimationNameAfterDialogEnd = "AnimationNameAfterDialogEnd";
        public static readonly string LoopAnimationAfterDialogEnd = "LoopAnimationAfterDialogEnd";        
    }

    public class CSDialog
    {
        /// <summary>
        /// SetText moves the dialog from Show or FillText to Pause after each page, and Hide only
        /// hides the next button.
        /// </summary>
        public enum EState    {    Show,  Pause, Hide, FillText    }
        public enum EPosition {    BottomRight = 1, TopLeft    }
        public enum EType     {    CharToChar = 1, CharToPlayer    }
        
        public CSText Message;
        public EState State = EState.Show;
        public EPosition Position;
        public EType Type;
        /// <summary>
        /// Character caps for FillText pages: CharToChar uses 90 and every other type uses 150,
        /// with 3 of them kept back for the "..." suffix when a page is cut.
        /// </summary>
        private const int MaxCharacterInDialogType1 = 90;
        private const int MaxCharacterInDialogType2 = 150;
        /// <summary>
        /// Index in Message.Text of the last whitespace typed so far, used to break an overflowing
        /// page at a word boundary.
        /// </summary>
        private int _lastWhiteSpaceIndex = 0;

        public CSCharacterAnimation CharacterAnimation;
        public CSDialogPrefabFields PrefabFields;

        /// <summary>
        /// Setting the state first matters, because UpdateCurrentPrefabField acts on the new value
        /// (Show starts typing, Pause shows the next button, Hide hides it).
        /// </summary>
        public void SwitchState(EState state)
        {
            State = state;
            UpdateCurrentPrefabField();
        }

        /// <summary>
        /// The IsTextAnimating flag stops a second coroutine from starting while one is typing. The
        /// coroutine runs on CSManager because CSDialog is not a MonoBehaviour.
        /// </summary>
        public void AnimateText(DragonFireText textComponent)
        {
            if (!Message.IsTextAnimating)
            {
                Message.IsTextAnimating = true;
                CSManager.Instance.StartCoroutine(SetText(textComponent));
            }
        }

        public void ClearText(DragonFireText textComponent)
        {
            textComponent.Text = string.Empty;
        }

        /// <summary>
        /// Each pass appends one character of Message.Text and checks, in order, for FillText,
        /// overflow and a '|' marker. Every page that ends early removes its text from the front of
        /// Message.Text, so the next call carries on from the rest.
        /// </summary>
        private  IEnumerator SetText(DragonFireText textComponent)
        {                             
            string curString = string.Empty;           
            // Reset because the index refers to the current, already shortened Message.Text.
            _lastWhiteSpaceIndex = 0;
            for (int i = 0; i < Message.Text.Length; i++)
            {
                // Setting IsTextAnimating to false from outside stops typing at the next
                // character.
                if (!Message.IsTextAnimating)
                {
                    yield break;
                }

                if (char.IsWhiteSpace(Message.Text[i]))
                    _lastWhiteSpaceIndex = i;

                curString += Message.Text[i];

                // Measured on the text shown in the previous pass, so overflow shows up one
                // character after the box is full.
                bool isTextOverFlow = textComponent.Dimension.y <= (int)textComponent.PreferredHight && !string.IsNullOrEmpty(textComponent.Text);
                   
                // FillText skips the typing and shows the rest of the current page in one step.
                if (State == EState.FillText && !string.IsNullOrEmpty(Message.Text))
                {
                    var endIndex = GetEndIndex();
                    string fromCurrentCharToEnd = string.Empty;

                    // Example: with "Hello there|Bye", i = 3 and curString "Hel", the separator is
                    // at 11, fromCurrentCharToEnd is "lo there", and 3 + 8 = 11 fits under 90. The
                    // bubble shows "Hello there" and Message.Text becomes "Bye".
                    if(IsDialogEndIndexSeperator()){
                        fromCurrentCharToEnd = Message.Text.Substring(i, endIndex-i);                        
                    }else{
                        // With no separator the page runs to the end of the text, so the substring
                        // below leaves Message.Text empty.
                        endIndex = Message.Text.Length-1;
                        fromCurrentCharToEnd = Message.Text.Substring(i, endIndex - i + 1);
                    }
                    
                    // curString already holds character i, which is also the first character of
                    // fromCurrentCharToEnd, so that character is dropped once when the two are
                    // joined.
                    if ((curString.Length + fromCurrentCharToEnd.Length) <= (Type == EType.CharToChar ? MaxCharacterInDialogType1 : MaxCharacterInDialogType2))
                    {
                        Message.Text = Message.Text.Substring(endIndex + 1, Message.Text.Length - endIndex - 1);
                        textComponent.Text = curString.Substring(0, curString.Length - 1) + fromCurrentCharToEnd;
                    }
                    else
                    {
                        // Too long: break at the last space within the first cap minus 3
                        // characters of the remaining text and drop that space. With no space, cut
                        // hard at cap minus 3, for example 87 for CharToChar.
                        int whitespaceIndex = Message.Text.Substring(0, (Type == EType.CharToChar ?  MaxCharacterInDialogType1 : MaxCharacterInDialogType2) - 3).LastIndexOf(" ");
                        int skip = whitespaceIndex < 0 ? 0 : 1;
                        if (whitespaceIndex < 0)
                            whitespaceIndex = (Type == EType.CharToChar ?  MaxCharacterInDialogType1 : MaxCharacterInDialogType2) - 3;
                        textComponent.Text = Message.Text.Substring(0, whitespaceIndex) + "...";
                        Message.Text = Message.Text.Substring(whitespaceIndex + skip, Message.Text.Length - whitespaceIndex - skip);
                    }

                    State = EState.Pause;
                    Message.IsTextAnimating = false;
                    // The message counts as fully shown only if no text is left after this page.
                    Message.IsDisplayed = Message.Text.Length <= 0;
                    UpdateCurrentPrefabField();
                    yield break;                    
                }

                if (isTextOverFlow)
                {
                    int skip = 1;
                    // If the last space is within 3 characters of the cursor, an earlier space is
                    // searched for, before index _lastWhiteSpaceIndex minus 3, and -1 is used when
                    // the space sits at index 3 or lower.
                    if (_lastWhiteSpaceIndex >= i - 3)
                        _lastWhiteSpaceIndex = _lastWhiteSpaceIndex > 3 ? curString.Substring(0, _lastWhiteSpaceIndex-3).LastIndexOf(" ") : -1;
                    // With no usable space, cut 3 characters back from the cursor (at least at 1)
                    // and keep every character.
                    if (_lastWhiteSpaceIndex <= 0)
                    {
                        _lastWhiteSpaceIndex = Math.Max(i - 3, 1);
                        skip = 0;
                    }

                    textComponent.Text = curString.Substring(0, _lastWhiteSpaceIndex) + "...";
                    Message.Text = Message.Text.Substring(_lastWhiteSpaceIndex + skip, Message.Text.Length - _lastWhiteSpaceIndex - skip);

                    State = EState.Pause;
                    Message.IsTextAnimating = false;
                    Message.IsDisplayed = false;
                    UpdateCurrentPrefabField();
                    yield break;
                }

                // '|' ends a page: the text before it is shown and the marker itself is dropped.
                // IsDisplayed stays false even when nothing follows.
                if (IsDialogEnd(i))
                {
                    textComponent.Text = curString.Substring(0, i);
                    Message.Text = Message.Text.Substring(i + 1, Message.Text.Length - i - 1);

                    State = EState.Pause;
                    Message.IsTextAnimating = false;
                    Message.IsDisplayed = false;
                    UpdateCurrentPrefabField();
                    yield break;
                }

                // " _ " acts as a typing cursor. The delay is TypingDelay / 100 seconds, so a
                // TypingDelay of 5 waits 0.05 s.
                textComponent.Text = curString + " _ ";
                yield return CSManager.Instance.StartCoroutine(WaitForRealTime(Message.TypingDelay / 100f));
            }
            
            // Reached only when the whole remaining text was typed with no break, so the message
            // is marked as fully displayed.
            textComponent.Text = curString;
            Message.IsTextAnimating = false;
            Message.IsDisplayed = true;
            State = EState.Pause;
            UpdateCurrentPrefabField();            
        }
        
        /// <summary>
        /// Show with no typing running starts the typewriter. Pause shows the next button once and
        /// stops the character animation if PauseOnDialogPause is set. Hide hides the button.
        /// </summary>
        private void UpdateCurrentPrefabField() 
        {
            if (State == EState.Show && !Message.IsTextAnimating)
            {
                AnimateText(PrefabFields.DfText);
            }
            else if (PrefabFields != null && !PrefabFields.NextButton.gameObject.activeSelf && State == EState.Pause)
            {
                PrefabFields.NextButton.gameObject.SetActive(true);
                if (CharacterAnimation.PauseOnDialogPause)
                {
                    PrefabFields.StopAnimation();
                }
            }

            if (PrefabFields != null && PrefabFields.NextButton.gameObject.activeSelf && State == EState.Hide)
            {
                PrefabFields.NextButton.gameObject.SetActive(false);        
            }
        }

        private bool IsDialogEnd(int i)
        {
            return Message.Text[i].ToString().Equals("|");
        }

        /// <summary>
        /// True only when '|' is after index 0, so a leading '|' is not treated as a separator by
        /// FillText.
        /// </summary>
        private bool IsDialogEndIndexSeperator(){
            var endIndex = Message.Text.IndexOf("|");
            return endIndex > 0 ? true : false;
        }

        /// <summary>
        /// Returns 0 when there is no '|'. SetText replaces that value in that case.
        /// </summary>
        private int GetEndIndex(){
            var endIndex = Message.Text.IndexOf("|");
            return (endIndex >= 0 ? endIndex : 0);
        }     
        
        /// <summary>
        /// Waits on Time.realtimeSinceStartup, so typing speed does not change with Time.timeScale.
        /// It yields once per frame until the time has passed.
        /// </summary>
        private IEnumerator WaitForRealTime(float delay)
        {	
            float pauseEndTime = Time.realtimeSinceStartup + delay;
            while (Time.realtimeSinceStartup < pauseEndTime)
            {
                yield return 0;
            }
        }  
    }

    /// <summary>
    /// Scene references for one dialog prefab: the root object, text, character animation and next
    /// button.
    /// </summary>
    public class CSDialogPrefabFields
    {
        public GameObject DialogGo;
        public DragonFireText DfText;
        public CSSkeletonAnimation SkeletonAnim;
        public Button NextButton;
        /// <summary>
        /// Static, so it is shared by every CSDialogPrefabFields instance and holds the last
        /// SkeletonAnim that started an after-dialog animation.
        /// </summary>
        static CSSkeletonAnimation _prevSkeletonAnimation;
        
        public void SetActive(bool enable, CSDialog dialog)
        {           
            // Looks up a direct child named "Bubble". The bubble steps below run only when it
            // exists.
            var bubbleObject = DialogGo.transform.FindChild("Bubble");

            // For CharToChar characters that stay after the dialog, disabling hides only the
            // bubble and leaves DialogGo and the character visible. It can also play the after-end
            // animation and remember it in _prevSkeletonAnimation.
            if(dialog.Type == CSDialog.EType.CharToChar && dialog.CharacterAnimation.CharacterActiveAfterDialogEnd)
            {
                if (enable == false)
                {
                    if(bubbleObject != null)
                        bubbleObject.gameObject.SetActive(enable);
                    
                    if (dialog.CharacterAnimation.AnimateAfterDialogEnd)
                    {                        
                        _prevSkeletonAnimation = SkeletonAnim;
                        SkeletonAnim.loop = dialog.CharacterAnimation.LoopAnimationAfterDialogEnd;
                        SkeletonAnim.AnimationName = dialog.CharacterAnimation.AnimationNameAfterDialogEnd;
                        SkeletonAnim.PlayAnimation();                            
                    }
                }
                else
                {   
                    DialogGo.SetActive(enable);          
                    if(bubbleObject != null)
                        bubbleObject.gameObject.SetActive(enable);
                }
            }
            else
            {
                // Showing a CharToPlayer dialog first hides both CharToChar dialog prefabs on
                // CSManager.
                if (dialog.Type == CSDialog.EType.CharToPlayer)
                {
                    if (enable == true)
                    {   
                        CSManager.Instance.DialogOnePrefabCharToChar.SetActive(false);
                        CSManager.Instance.DialogTwoPrefabCharToChar.SetActive(false);
                    }
                }
                
                if(bubbleObject != null)
                    bubbleObject.gameObject.SetActive(enable);

                DialogGo.SetActive(enable);                
            }
        }
        
        


        /**
         * This is a nasty hack on top of spine-unity to get restart animation that are previously played
         * and sets paused on dialog pause
        */
        public void PlayAnimation()
        {              
            // The remembered after-dialog animation is restarted in place of this one only while
            // its object is active and it loops. Otherwise this dialog's own animation plays if it
            // has a name.
            if(_prevSkeletonAnimation != null && _prevSkeletonAnimation.gameObject.activeSelf && _prevSkeletonAnimation.loop)
            {
                _prevSkeletonAnimation.PlayAnimation();
            }
            else if(SkeletonAnim.AnimationName != null && SkeletonAnim.AnimationName.Length > 0)
            {
                SkeletonAnim.PlayAnimation();
            }
        }

        public void StopAnimation()
        {
            // Stops both the remembered after-dialog animation (when active) and this dialog's own
            // animation.
            if(_prevSkeletonAnimation != null && _prevSkeletonAnimation.gameObject.activeSelf)
            {
                _prevSkeletonAnimation.StopAnimation();        
            }
            
            SkeletonAnim.StopAnimation();
        }
    }
}
