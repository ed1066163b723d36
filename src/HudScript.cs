/*
 * Shows the HUD buttons that fit the current mode (designer or player) and the view's game state,
 * and turns button presses into view actions: switching between designing and playing, undo,
 * retry, the hint dialog, the item-add dialog and leaving for the main menu. Start caches the
 * buttons by scene name and then hides them all, so UpdateHudButtonState has to run later to
 * reveal the right set. Most handlers first record in Settings that the play buttons have been
 * used. A per-level counter limits hint-button flashes to three and is reset whenever the button
 * state is refreshed.
 */
using UnityEngine;

public class HudScript : MonoBehaviourEx 
{
	ViewScript view;

	GameObject HudPlayPauseButton;
	GameObject HudMenuButton;
	GameObject HudUndoButton;
	GameObject HudAddButton;
	GameObject HudTryAgainButton;
	GameObject HudHelpButton;
	
	DesignerMenuScript designerMenuScript;
	ItemAddScript itemAddScript;
	HintDialogScript hintDialogScript;
	
	
	/// <summary>
	/// Number of hint-button flashes since the last UpdateHudButtonState call; HighlightHintButton
	/// stops flashing once it reaches 3.
	/// </summary>
	int timesHintsHighlightedThisLevel;

	/// <summary>
	/// GameObject.Find only returns active objects, so every named button and dialog must be active
	/// when Start runs; HideAll at the end dereferences all six buttons and then deactivates them.
	/// </summary>
	void Start()
	{
		view = GetComponent<ViewScript>();
		
		HudHelpButton = GameObject.Find("HudHelpButton");
		HudPlayPauseButton = GameObject.Find("HudPlayPauseButton");
		HudUndoButton = GameObject.Find("HudUndoButton");
		HudTryAgainButton = GameObject.Find("TryAgainButton");
		HudAddButton = GameObject.Find("HudAddButton");
		HudMenuButton = GameObject.Find("HudMenuButton");
		
		
		designerMenuScript = GameObject.Find("DesignerMenu").GetComponent<DesignerMenuScript>();
		itemAddScript = GameObject.Find("ItemAddDialog").GetComponent<ItemAddScript>();
		hintDialogScript = GameObject.Find("HintDialog").GetComponent<HintDialogScript>();
		
		HideAll();
	}

	private void MenuButtonHandler()
	{
		
		if (!Settings.HavePlayButtonsBeenUsed)
			Settings.HavePlayButtonsBeenUsed = true;
		
		
		// While any dialog is open, the menu button only closes the designer menu and never opens
		// a menu or leaves the level.
		if (!DialogManager.Instance.IsAnyDialogVisible())
		{
			//if its design mode, show menu
			if (Settings.IsDesignMode)
			{
				
				// In design mode, pressing menu during play first drops back to designing, so the
				// designer menu always opens over the editable layout.
				if (view.GameState == GameState.playing)
					ToggleDesigningOrPlaying(false);
				
				GameObject.Find("DesignerMenu").GetComponent<DesignerMenuScript>().Show();
			}
			else
			{
				GotoMainMenu();
			}
		}
		else //hide designer menu if showing
		{
			if (designerMenuScript.isShowing)
				designerMenuScript.Hide();
		}
		
	}

	private void HintButtonHandler()
	{
		if (!Settings.HavePlayButtonsBeenUsed)
			Settings.HavePlayButtonsBeenUsed = true;
		
		Metrics.LevelEvent("hud_button_help");
		hintDialogScript.Show();	
		
	}

	private void GotoMainMenu()
	{
		Metrics.LevelEvent("hud_button_mainmenu");
		ScoreManager.PostHighScore();
		// Sets which panel the main menu scene opens on: the plain menu on a first launch,
		// otherwise the level list.
		Settings.PanelToJumpTo = view.launchedForFirstTime ? "PlainMenu" : "LevelChoice";
		LevelLoadFade.FadeAndLoadLevel("mainMenu", Settings.ScreenTransitionColor, 0.5f);
	}

	void TryAgain()
	{
		if (!Settings.HavePlayButtonsBeenUsed)
			Settings.HavePlayButtonsBeenUsed = true;
		
		Metrics.LevelEvent("hud_button_try_again");
		
		winnerShowScript winnerShow = view.GetComponent<winnerShowScript>();
		// A retry is ignored while the winner display component is enabled, so no reload starts
		// during the win presentation.
		if (!winnerShow.enabled)
		{
			view.TryAgainType = TryAgainType.fromPlayScreen;

			view.LoadClearThenDrawLevel();
		}
		
	}

	void UndoHandler()
	{
		if (!Settings.HavePlayButtonsBeenUsed)
			Settings.HavePlayButtonsBeenUsed = true;
		
		view.UndoStep();
	}

	void AddItemHandler()
	{
		if (Settings.IsDesignMode)
		{
			
			// The add-item dialog toggles only while designing in design mode; in any other state
			// the press does nothing.
			if (view.GameState == GameState.designing)
			{
				if (itemAddScript.isShowing)
				itemAddScript.Hide();
				else
				itemAddScript.Show();
			}
			
		}
	}

	void PlayPauseButtonHandler()
	{
		// Any state other than playing counts as paused, so a press starts play; pressing during
		// play switches back to designing.
		ToggleDesigningOrPlaying(!(view.GameState == GameState.playing));
	}
	
	void ToggleDesigningOrPlaying(bool startPlaying)
	{
		if (startPlaying)
		{
			view.SetGameState(GameState.playing);
		}
		else
		{
			view.SetGameState(GameState.designing);
		}

		
	}

	/// <summary>
	/// In design mode the overlay shows the action the press will take (play icon while designing,
	/// pause while playing), undo appears only while playing and add only while designing; the
	/// try-again button is left as it was. Outside design mode, undo, menu, try-again and help are
	/// shown together only while playing.
	/// </summary>
	public void UpdateHudButtonState()
	{
		if (Settings.IsDesignMode)
		{
			HudPlayPauseButton.SetActive(true);
			
			
			tk2dSprite overlaySprite = HudPlayPauseButton.transform.FindChild("overlay").GetComponent<tk2dSprite>();
			int playSpriteId = overlaySprite.GetSpriteIdByName("play_overlay");
			int pauseSpriteId = overlaySprite.GetSpriteIdByName("pause_overlay");
			
			
			HudMenuButton.SetActive(true);
			
			HudHelpButton.SetActive(false);
			
			if (view.GameState == GameState.designing)
			{
				overlaySprite.spriteId = playSpriteId;
				HudUndoButton.SetActive(false);
				HudAddButton.SetActive(true);
			}
			else if (view.GameState == GameState.playing)
			{
				overlaySprite.spriteId = pauseSpriteId;
				HudUndoButton.SetActive(true);
				HudAddButton.SetActive(false);
			}
			
		}
		else
		{
			HudPlayPauseButton.SetActive(false);
			HudAddButton.SetActive(false);
			
			if (view.GameState == GameState.playing)
			{
				HudUndoButton.SetActive(true);
				HudMenuButton.SetActive(true);
				HudTryAgainButton.SetActive(true);
				HudHelpButton.SetActive(true);
			}
			else
			{
				HudUndoButton.SetActive(false);
				HudMenuButton.SetActive(false);
				HudTryAgainButton.SetActive(false);
				HudHelpButton.SetActive(false);
			}
		}
		
		
		// Refreshing the buttons restarts the hint-flash allowance, giving up to three more
		// highlights.
		timesHintsHighlightedThisLevel = 0;
	}

	public void HideAll()
	{
		HudHelpButton.SetActive(false);
		HudPlayPauseButton.SetActive(false);
		HudUndoButton.SetActive(false);
		HudTryAgainButton.SetActive(false);
		HudAddButton.SetActive(false);
		HudMenuButton.SetActive(false);
	}
	
	/// <summary>
	/// Tints the help button with the highlight colour for half a second. The object and the sprite
	/// are both null-checked, and the delayed restore checks the captured sprite again, so a button
	/// that is missing or destroyed in the meantime is skipped.
	/// </summary>
	public void HighlightHintButton()
	{
		if (timesHintsHighlightedThisLevel < 3)
		{
			timesHintsHighlightedThisLevel++;
			
			GameObject go = GameObject.Find("HudHelpButton");
			tk2dSprite sprite = null;
			
			if (go)
				sprite = go.GetComponent<tk2dSprite>();
			
			if (sprite)
				sprite.color = ColorUtil.Dic["buttonBackgroundHighlight"];
			
			ExecuteAfter(0.5f, () => 
			             {
				if (sprite)
					sprite.color = ColorUtil.Dic["buttonBackground"];
			});
		}
	}

}
