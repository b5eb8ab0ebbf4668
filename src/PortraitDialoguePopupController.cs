/*
 * Shows a dialogue popup with two character portraits: an authored script is split into speaker
 * segments, and each segment is revealed letter by letter while the player advances with confirm.
 * Activate parses the dialogue through GenerateSegments, shows the popup and calls Refresh, which
 * loads the current segment's portraits and name, highlights the speaker and passes its text to
 * SetupTypewriter. Update then reveals text on unscaled time, plays blip sounds, skips to the full
 * text on confirm, and once the text is complete either advances segmentIndex or force-closes on
 * pause. Closing runs through Disappear, whose fade completes into Nuke; the disappearing flag
 * blocks further Refresh and Disappear calls from then on.
 */
using DG.Tweening;
using FMODUnity;
using Torrolin.Works;
using Torrolin.Works.Spawnables;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PortraitDialoguePopupController : PopupBase
{
    /// <summary>
    /// Seconds of unscaled time between revealed letters.
    /// </summary>
    [SerializeField] private float typewriterTimePerLetter = 1f;

    /// <summary>
    /// Frequency and amplitude of the arrow's vertical sine bob, added to arrowOffset.
    /// </summary>
    [SerializeField] private float arrowFreq = 8;
    [SerializeField] private float arrowAmp = 16;
    [SerializeField] private float arrowOffset = 16f;
    [SerializeField] private float arrowRotateFreq = 8f;
    [SerializeField] private float arrowRotateAmp = 16f;
    [SerializeField] private float arrowRotateOffset = 16f;
    /// <summary>
    /// Lower bound of the arrow's Z rotation (the upper bound is fixed at 500). While the sine
    /// would go below it the angle is held here, and Update reads that as a hammer hit.
    /// </summary>
    [SerializeField] private float arrowRotateClamp = 270;
    /// <summary>
    /// Minimum seconds between two spark triggers.
    /// </summary>
    private const float HAMMER_HIT_SPARK_COOLDOWN = .8f;

    [Header("References")]
    [SerializeField] private Image leftCharacterImage;
    [SerializeField] private Image rightCharacterImage;
    [SerializeField] private Image topMiddleImage;
    [SerializeField] private TMP_Text nameText;
    [SerializeField] private TMP_Text dialogueText;
    [SerializeField] private RectTransform textBoxRectTrans;

    [Header("Hammer Tweening")]
    [SerializeField] private RectTransform arrowRectTrans;
    [SerializeField] private CanvasGroup arrowCanvasGroup;
    [SerializeField] private Animator hammerHitSparkAni;
    private float hammerHitSparkCooldown = 0;

    [Header("Tweening")]
    [SerializeField] private Color notTalkingColor = Color.white;
    [SerializeField] private float characterAnimationTime = .25f;
    [SerializeField] private Ease characterScaleEase;
    [SerializeField] private Ease characterColorEase;
    [SerializeField] private float animTime = .5f;
    [SerializeField] private Ease appearFadeEase;
    [SerializeField] private Ease appearSlideEase;
    [SerializeField] private Ease disappearFadeEase;
    [SerializeField] private Ease disappearSlideEase;
    [SerializeField] private float boxOffsetY = 256;
    [SerializeField] private float boxRotation = 15f;

    [Header("Talking Scales")]
    [SerializeField] private Vector3 leftCharacterTalkingScale = Vector3.one;
    [SerializeField] private Vector3 rightCharacterTalkingScale = Vector3.one;
    [SerializeField] private Vector3 leftCharacterBackgroundScale = Vector3.one;
    [SerializeField] private Vector3 rightCharacterBackgroundScale = Vector3.one;

    [Header("Audio")]
    [SerializeField] private FMODAudio nextAudio;
    [SerializeField] private FMODAudio defaultTypewriterAudio;
    [SerializeField] private FMODAudio closeAudio;

    [Header("Properties")]
    [SerializeField] private string commandSymbol = "*";

    /// <summary>
    /// Parsed speaker segments. segmentIndex runs from 0 to Count, and reaching Count makes Refresh
    /// close the popup.
    /// </summary>
    private List<Segment> segments = new List<Segment>();
    private Dialogue dialogue;
    private int segmentIndex = 0;
    /// <summary>
    /// Set once by Disappear and never cleared. It stops Refresh from loading segments and
    /// Disappear from starting a second fade.
    /// </summary>
    private bool disappearing = false;
    /// <summary>
    /// Number of characters of typewriterFinalString already shown, from 0 to its Length.
    /// </summary>
    private int typewriterIndex = 0;
    private float typewriterTimer = 0;
    private string typewriterFinalString = "";
    private NPCContentObject leftNPC;
    private NPCContentObject rightNPC;
    private CanvasGroup canvasGroup;

    /// <summary>
    /// One stretch of text with the speaking side (Left true means the left portrait talks) and the
    /// NPC pair in effect when it was parsed.
    /// </summary>
    private class Segment
    {
        public string Content = "";
        public bool Left;
        public NPCContentObject LeftNPC;
        public NPCContentObject RightNPC;
    
        public Segment(string _content, bool _left, NPCContentObject _leftTalker, NPCContentObject _rightTalker)
        {
            Content = _content;
            Left = _left;
            LeftNPC = _leftTalker;
            RightNPC = _rightTalker;
        }
    }

    private UnityEvent onClose = new UnityEvent();

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void Update()
    {
        // The arrow bobs and swings on unscaled time, so it keeps moving while the game is paused.
        arrowRectTrans.anchoredPosition = new Vector2(arrowRectTrans.anchoredPosition.x, arrowOffset + Mathf.Sin(Time.unscaledTime * arrowFreq) * arrowAmp);
        // With the field defaults (offset 16, amp 16) the raw angle stays between 0 and 32 and is
        // clamped up to 270.
        arrowRectTrans.localEulerAngles = new Vector3(0, 0, Mathf.Clamp(arrowRotateOffset + Mathf.Sin(Time.unscaledTime * arrowRotateFreq) * arrowRotateAmp, arrowRotateClamp, 500));

        // The cooldown only counts down on frames without a hit, so sparks are spaced at least
        // HAMMER_HIT_SPARK_COOLDOWN apart.
        if (Mathf.Approximately(arrowRectTrans.localEulerAngles.z, arrowRotateClamp) && hammerHitSparkCooldown <= 0)
        {
            hammerHitSparkAni.SetTrigger("Hit");
            hammerHitSparkCooldown = HAMMER_HIT_SPARK_COOLDOWN;
        }
        else
        {
            hammerHitSparkCooldown -= Time.unscaledDeltaTime;
        }

        // Still revealing: advance the typewriter. Otherwise, wait for confirm or pause input.
        if (typewriterIndex < typewriterFinalString.Length)
        {
            typewriterTimer -= Time.unscaledDeltaTime;

            if (typewriterTimer <= 0)
            {
                // The timer resets to a full interval instead of carrying the overshoot, so at
                // most one letter is added per frame.
                typewriterTimer = typewriterTimePerLetter;

                typewriterIndex++;

                // A blip plays on every fourth letter (4, 8, 12, …). The speaker's own sound is
                // used when set, otherwise the default.
                if (typewriterIndex % 4 == 0)
                {
                    if (segments[segmentIndex].Left)
                    {
                        if (leftNPC.AudioTypewriter.IsEmpty(false))
                            defaultTypewriterAudio.PlayOneShot();
                        else
                            leftNPC.AudioTypewriter.PlayOneShot();
                    }
                    else
                    {
                        if (rightNPC.AudioTypewriter.IsEmpty(false))
                            defaultTypewriterAudio.PlayOneShot();
                        else
                            rightNPC.AudioTypewriter.PlayOneShot();
                    }
                }
            }

            // A confirm press here only completes the text. The advance branch is in the else, so
            // the same press cannot also skip to the next segment.
            if (Singleton<InputHandlerManager>.Instance.GetInputPressed_Confirm(Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl()) || (typewriterIndex >= typewriterFinalString.Length))
            {
                typewriterIndex = typewriterFinalString.Length;
                arrowCanvasGroup.alpha = 1;
            }
        }
        else
        {
            if (Singleton<InputHandlerManager>.Instance.GetInputPressed_Confirm(Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl()))
            {
                segmentIndex++;

                Refresh();
            }
            else if (Singleton<InputHandlerManager>.Instance.GetInputPressed_Pause(Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl()))
            {
                Refresh(true);
            }
        }

        // The whole string is always laid out, and the unrevealed tail is wrapped in a fully
        // transparent colour tag. Line breaks therefore never jump as letters appear. For example,
        // "Hello" at index 2 becomes "He<color=#00000000>llo</color>".
        dialogueText.text = typewriterFinalString.Insert(typewriterIndex, "<color=#00000000>") + "</color>";

        UpdateNameBoxPosition();
    }

    /// <summary>
    /// leftNPC and rightNPC must be set before GenerateSegments, because parsing starts from them
    /// as the initial speakers.
    /// </summary>
    public void Activate(PortraitDialogueType _dialogueType, Dialogue _dialogue, NPCContentObject _leftTalker, NPCContentObject _rightTalker, string _insertText)
    {
        dialogue = _dialogue;
        leftNPC = _leftTalker;
        rightNPC = _rightTalker;

        segments = GenerateSegments(dialogue, _insertText);

        // The top middle image is shown only for the ShipOfDeals dialogue type.
        topMiddleImage.enabled =_dialogueType == PortraitDialogueType.ShipOfDeals;

        RefreshCharacters();

        // The portrait offset is added to the image's current anchored position instead of
        // replacing it.
        if(leftNPC != null)
            leftCharacterImage.rectTransform.anchoredPosition += leftNPC.DialoguePortraitOffset;
        if (rightNPC != null)
            rightCharacterImage.rectTransform.anchoredPosition += rightNPC.DialoguePortraitOffset;

        // A dialogue that parses to nothing fades straight out without ever being shown.
        if (segments.Count == 0)
        {
            Disappear();
        }
        else
        {
            Appear();

            Refresh();
        }
    }

    public void Refresh(bool _forceClose = false)
    {
        if(!disappearing)
        {
            // _forceClose (sent by the pause input) and running past the last segment both take
            // the close path.
            if(dialogue != null && segmentIndex < segments.Count && !_forceClose)
            {
                nextAudio.PlayOneShot();

                // Each segment carries its own NPC pair, so portraits switch whenever a command in
                // the script changed speakers.
                leftNPC = segments[segmentIndex].LeftNPC;
                rightNPC = segments[segmentIndex].RightNPC;
                RefreshCharacters();

                // The speaker tweens to the talking scale and white, and the other side tweens to
                // the background scale and notTalkingColor.
                if (segments[segmentIndex].Left)
                {
                    nameText.text = leftNPC.GetCharacterName();

                    TweenCharacterImage(leftCharacterImage, true, true);
                    TweenCharacterImage(rightCharacterImage, false, false);
                }
                else
                {
                    nameText.text = rightNPC.GetCharacterName();

                    TweenCharacterImage(leftCharacterImage, false, true);
                    TweenCharacterImage(rightCharacterImage, true, false);
                }

                if(segmentIndex != 0)
                {
                    UpdateNameBoxPosition();
                }

                SetupTypewriter(segments[segmentIndex].Content);
            }
            else
            {
                closeAudio.PlayOneShot();

                Disappear();
            }
        }
    }

    /// <summary>
    /// Existing colour and scale tweens are killed first, so rapid segment changes never leave two
    /// tweens fighting over one image. SetUpdate(true) makes the tweens ignore the time scale.
    /// </summary>
    private void TweenCharacterImage(Image _image, bool _talking, bool _left, bool _instant = false)
    {
        _image.DOKill();
        _image.rectTransform.DOKill();

        Vector3 talkingScale = _left ? leftCharacterTalkingScale : rightCharacterTalkingScale;
        Vector3 backgroundScale = _left ? leftCharacterBackgroundScale : rightCharacterBackgroundScale;

        if (_instant)
        {
            if (_talking)
            {
                _image.color = Color.white;
                _image.rectTransform.localScale = talkingScale; 
            }
            else
            {
                _image.color = notTalkingColor;
                _image.rectTransform.localScale = backgroundScale;
            }
        }
        else
        {
            if (_talking)
            {
                _image.DOColor(Color.white, characterAnimationTime).SetEase(characterColorEase).SetUpdate(true);
                _image.rectTransform.DOScale(talkingScale, characterAnimationTime).SetEase(characterScaleEase).SetUpdate(true);
            }
            else
            {
                _image.DOColor(notTalkingColor, characterAnimationTime).SetEase(characterColorEase).SetUpdate(true);
                _image.rectTransform.DOScale(backgroundScale, characterAnimationTime).SetEase(characterScaleEase).SetUpdate(true);
            }
        }
    }

    /// <summary>
    /// A null NPC hides its image. A new portrait is assigned and snapped instantly to the
    /// background state, which gives Refresh's talking tween a known start point. An unchanged
    /// portrait is left alone so its running tween is not reset.
    /// </summary>
    private void RefreshCharacters()
    {
        if (leftNPC == null)
        {
            leftCharacterImage.enabled = false;
        }
        else
        {
            if(leftCharacterImage.overrideSprite != leftNPC.Portrait)
            {
                leftCharacterImage.enabled = true;

                leftCharacterImage.overrideSprite = leftNPC.Portrait;
                TweenCharacterImage(leftCharacterImage, false, true, true);
            }
        }

        if (rightNPC == null)
        {
            rightCharacterImage.enabled = false;
            return;
        }
        else
        {
            if (rightCharacterImage.overrideSprite != rightNPC.Portrait)
            {
                rightCharacterImage.enabled = true;

                rightCharacterImage.overrideSprite = rightNPC.Portrait;
                TweenCharacterImage(rightCharacterImage, false, false, true);
            }
        }
    }

    /// <summary>
    /// Reached as the OnComplete of Disappear's fade. Unity defers Destroy to the end of the frame,
    /// so onClose listeners still run with the object present.
    /// </summary>
    public override void Nuke()
    {
        Singleton<PopupManager>.Instance.LosePopup();
        Destroy(gameObject);

        onClose.Invoke();
    }

    public void Appear()
    {
        // DOKill(true) completes any running tween before the values are overwritten.
        canvasGroup.DOKill(true);
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, animTime).SetEase(appearFadeEase).SetUpdate(true);

        textBoxRectTrans.DOKill(true);
        // The text box starts at boxOffsetY with a random tilt within ±boxRotation and rotates
        // back to upright.
        textBoxRectTrans.anchoredPosition = new Vector2(0, boxOffsetY);
        textBoxRectTrans.localEulerAngles = new Vector3(0, 0, Random.Range(-boxRotation, boxRotation));
        textBoxRectTrans.DORotate(Vector3.zero, animTime).SetEase(appearSlideEase).SetUpdate(true);

        // When PauseManager reports paused, CallPause is invoked with these arguments as the popup
        // appears.
        if (Singleton<PauseManager>.Instance.Paused)
            Singleton<PauseManager>.Instance.CallPause(0, true);
    }

    public void Disappear()
    {
        if (!disappearing)
        {
            disappearing = true;

            canvasGroup.DOKill(true);
            canvasGroup.alpha = 1;
            // The fade-out's completion calls Nuke, which ends the popup's lifetime.
            canvasGroup.DOFade(0, animTime).SetEase(disappearFadeEase).SetUpdate(true).OnComplete(Nuke);

            textBoxRectTrans.DOKill(true);

            // The box slides to boxOffsetY and tilts to a new random angle while the fade runs.
            Vector3 rotation = new Vector3(0, 0, Random.Range(-boxRotation, boxRotation));
            textBoxRectTrans.DOAnchorPos(new Vector3(0, boxOffsetY), animTime).SetEase(disappearSlideEase).SetUpdate(true);
            textBoxRectTrans.DORotate(rotation, animTime).SetEase(disappearSlideEase).SetUpdate(true);
        }
    }

    /// <summary>
    /// Each command is the symbol followed by a side digit ('1' left, '2' right), an NPC code
    /// matched against DialogueCommand, and one consumed separator character. Any of these can be a
    /// space to keep the current value. For example, "*1a Hi*2b Yo" gives "Hi" on the left with NPC
    /// a, then "Yo" on the right with NPC b.
    /// </summary>
    private List<Segment> GenerateSegments(Dialogue _dialogue, string _insertTerm)
    {
        List<Segment> segments = new List<Segment>();
        string _content = _dialogue.GetContent();

        string fullContent = "";
        bool talking_Left = false;

        NPCContentObject leftNPC = this.leftNPC;
        NPCContentObject rightNPC = this.rightNPC;

        for (int i = 0; i < _content.Length; i++)
        {
            // Each character is compared as a one-letter string, so only a one-character
            // commandSymbol can ever match.
            if (_content[i].ToString() != commandSymbol)
            {
                fullContent += _content[i].ToString();
            }
            else
            {
                // A command ends the text collected so far, which is stored with the side and NPCs
                // in effect before this command.
                i++;
                if (fullContent != "")
                {
                    // With a non-empty insert term, {0} in the segment is replaced by
                    // string.Format, so literal braces must be doubled.
                    if (_insertTerm != "")
                        fullContent = string.Format(fullContent, _insertTerm);

                    segments.Add(new Segment(fullContent, talking_Left, leftNPC, rightNPC));
                    fullContent = "";
                }

                string currentLetter = _content[i].ToString();
                if (currentLetter != " ")
                {
                    if (currentLetter == "1")
                    {
                        talking_Left = true;
                    }
                    else if (currentLetter == "2")
                    {
                        talking_Left = false;
                    }

                    // This skips to the NPC code. A space there leaves the NPCs unchanged, and the
                    // loop's own increment then steps past it.
                    i++;

                    currentLetter = _content[i].ToString();
                    if (currentLetter != " ")
                    {
                        foreach (NPCContentObject _data in Singleton<ContentManager>.Instance.GetNPCList())
                        {
                            // The first NPC whose DialogueCommand matches is assigned to the side
                            // just chosen. No match keeps the previous NPC.
                            if (_data.DialogueCommand == currentLetter)
                            {
                                if (talking_Left)
                                {
                                    leftNPC = _data;
                                    break;
                                }
                                else
                                {
                                    rightNPC = _data;
                                    break;
                                }
                            }
                        }

                        // The character after the NPC code is read but not used. The loop's
                        // increment then skips it, so it acts as the separator before the text.
                        i++;

                        currentLetter = _content[i].ToString();
                    }
                }
            }
        }

        // Text after the last command is stored as the final segment.
        if (fullContent != "")
        {
            if (_insertTerm != "")
                fullContent = string.Format(fullContent, _insertTerm);

            segments.Add(new Segment(fullContent, talking_Left, leftNPC, rightNPC));
        }

        return segments;
    }

    public void SetupTypewriter(string _string)
    {
        typewriterFinalString = _string;
        typewriterIndex = 0;
        dialogueText.text = "";

        // The arrow stays hidden until Update finds the text fully revealed and sets its alpha
        // back to 1.
        arrowCanvasGroup.DOKill(true);
        arrowCanvasGroup.alpha = 0;
    }

    public void UpdateNameBoxPosition()
    {
    }

    /// <summary>
    /// Returns the event that Nuke invokes after the popup is destroyed, so callers can add
    /// listeners to it.
    /// </summary>
    public UnityEvent GetOnClose()
    {
        return onClose;
    }
}
