/*
 * Stage-select button. Set copies the number and the Stage from a ChapterStage and applies the
 * locked or unlocked look. It then paints the button in one colour and the lock, back and
 * star-back sprites in a second colour. An unlocked button shows its number, can be pressed, and
 * shows the star pair only when the stage is completed. A locked button shows the lock and hides
 * the number and both stars.
 */
using UnityEngine;

public class ButtonStage : MonoBehaviour
{
    public int stageNumber;
    public UIButton button;
    public UISprite spriteBack;
    public UISprite spriteLock;
    public UISprite spriteStar;
    public UISprite spriteBackStar;
    public Stage stage;
    public UILabel labelNumber;

    public void Set(ChapterStage chapterStage, Color colorButton, Color colorSpriteBack)
    {
        stageNumber = chapterStage.stageNumber;
        stage = chapterStage.stage;


        if (chapterStage.unlocked)
        {
            SetUnlocked();
        }
        else
        {
            SetLocked();
        }
        labelNumber.text = chapterStage.stageNumber.ToString();
        
        // All four NGUI states get the same colour, so the button keeps its tint on hover, press
        // and disable; UpdateColor(true) applies the colour immediately.
        button.defaultColor = colorButton;
        button.hover = colorButton;
        button.disabledColor = colorButton;
        button.pressed = colorButton;
        button.UpdateColor(true);

        spriteLock.color = colorSpriteBack;
        spriteBack.color = colorSpriteBack;
        spriteBackStar.color = colorSpriteBack;
    }

    /// <summary>
    /// Reads stage.Completed when called, so calling it again later reflects a completion made
    /// after Set.
    /// </summary>
    public void SetUnlocked()
    {
        spriteLock.enabled = false;
        labelNumber.enabled = true;
        button.isEnabled = true;
        

        if (stage.Completed)
        {
            spriteStar.enabled = true;
            spriteBackStar.enabled = true;
        }
        else
        {
            spriteStar.enabled = false;
            spriteBackStar.enabled = false;
        }
    }

    private void SetLocked()
    {
        spriteLock.enabled = true;
        labelNumber.enabled = false;
        button.isEnabled = false;
        spriteStar.enabled = false;
        spriteBackStar.enabled = false;
    }
}
