/*
 * Shows up to four achievement icons in one bar. Icons download only once the bar is visible and
 * achievements are set, in either order. A spinner runs during each download, and unachieved icons
 * are dimmed and shown with a lock. Touching an icon or its lock calls ButtonListener and plays
 * the lock animation.
 */
using System;
using TaldaRio;
using TaldaRio.Extensions;
using UnityEngine;

internal class WidgetAchievementsBar : Node {
  public Action<Button, AchievementExt, bool> ButtonListener;
  private AchievementExt[] achievements;
  /// <summary>
  /// One entry per slot, each holding the slot's icon holder, spinner and lock sprite.
  /// </summary>
  private readonly AchievementElements[] achievementElements = new AchievementElements[4];
  public Label LabelCategory { get; private set; }
  private bool isVisible;
  private bool spritesDownloaded = false;

  protected override void OnAwake() {
    base.OnAwake();

    // Icon holders are drawn one sorting order above the bar on the same layer, so they appear on
    // top of it.
    var spriteOrder = this.GetSortingOrder() + 1;
    var layer = this.GetSortingLayer();

    for (int i = 0; i < 4; i++) {
      var spriteHolder = transform.FindChild("VirtualPosition" + i + "/SpriteHolder" + i).gameObject;
      spriteHolder.SetSortingOrder(spriteOrder);
      spriteHolder.SetSortingLayer(layer);

      var spinner = transform.FindChild("VirtualPosition" + i + "/SpriteSpinner" + i).GetComponent<Spinner>();
      spinner.Stop();
      spinner.gameObject.SetActive(false);

      var lockSprite = transform.FindChild("VirtualPosition" + i + "/SpriteLock" + i).gameObject;
      lockSprite.SetActive(false);

      achievementElements[i] = new AchievementElements(spriteHolder, spinner, lockSprite);
    }

    LabelCategory = GetChildPsLabel("LabelCategoryName");
    LabelCategory.SetActive(false);
  }

  public void SetLabelCategoryText(string text) {
    LabelCategory.SetActive(true);
    LabelCategory.text = text;
  }

  protected override void OnVisibilityChanged(bool visible) {
    base.OnVisibilityChanged(visible);

    isVisible = visible;
    ShowAchievements();
  }

  public void SetAchievements(AchievementExt[] achievs) {
    achievements = achievs;
    ShowAchievements();
  }

  /// <summary>
  /// spritesDownloaded makes the downloads start once. A failed download clears it, so the next
  /// visibility change or SetAchievements call retries.
  /// </summary>
  protected void ShowAchievements() {
    if (isVisible && achievements != null && !spritesDownloaded) {
      spritesDownloaded = true;

      for (int i = 0; i < achievementElements.Length; i++) {
        // Slots past the end of the array are hidden: with two achievements, slots 2 and 3 are
        // hidden. Achievements past the fourth are ignored.
        if (i <= achievements.Length - 1) {
          // The last flag is true only for slot 3.
          InitAchievement(achievements[i], achievementElements[i], i == 3);
        } else {
          achievementElements[i].SpriteHolder.SetActive(false);
        }
      }
    }
  }

  private void InitAchievement(AchievementExt achievement, AchievementElements elements, bool last) {
    elements.Spinner.SetActive(true);
    elements.Spinner.Play();

    var remoteSprite = elements.SpriteHolder.GetOrAddComponent<RemoteSprite>();
    remoteSprite.SetSprite(achievement.ImageUrl, success => {
      try {
        if (success) {
          var achievementButton = elements.SpriteHolder.GetOrAddComponent<Button>();

          var lockButton = elements.SpriteLock.GetOrAddComponent<Button>();
          var lockAnimation = lockButton.GetComponent<Animation>();
          // The icon and the lock share one handler, so touching either reports the icon button
          // and plays the lock animation.
          Button.OnTouchedDelegate onTouched = _ => {
            ButtonListener(achievementButton, achievement, last);
            
			lockAnimation.Play();
          };
          lockButton.OnTouched = onTouched;
          achievementButton.OnTouched = onTouched;

          achievementButton.ContainsEvenIfNotVisible = true;

          elements.Spinner.Stop();
          elements.Spinner.SetActive(false);
          elements.SpriteLock.SetActive(!achievement.Achieved);

          // Unachieved icons are drawn at a third of full opacity.
          if (!achievement.Achieved) {
            ((SpriteRenderer) remoteSprite.RemoteRenderer).color = new Color(1f, 1f, 1f, 0.33f);
          }
        } else {
          elements.Spinner.Stop();
          elements.Spinner.SetActive(false);
          spritesDownloaded = false;
        }
      } catch (Exception e) {
        Debug.LogError("Failed to download achievemnt image.");
        Debug.LogException(e);
      }
    });
  }

  private struct AchievementElements {
    public readonly GameObject SpriteHolder;
    public readonly Spinner Spinner;
    public readonly GameObject SpriteLock;

    public AchievementElements(GameObject spriteHolder, Spinner spinner, GameObject spriteLock) {
      SpriteHolder = spriteHolder;
      Spinner = spinner;
      SpriteLock = spriteLock;
    }
  }
}
