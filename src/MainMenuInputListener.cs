/*
 * Runs the main menu as a state machine. init looks up GUI elements by name through GuiManager and
 * registers the button callbacks. Update polls mouse or touch input every frame, passes it to
 * GuiManager, and moves each transitional state on once its move or alpha controller reports that
 * its animation has ended. onGuiElementUp starts those transitions from button releases: a button
 * sets a TO_ or SHOW/HIDE state and starts the animations, and Update later settles it. Nothing
 * happens until init has run, because Update first checks m_guiManager, and every cached element
 * is filled only in init.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuInputListener : MonoBehaviour
{
	/// <summary>
	/// Transitional values (the TO_ states, CREDITS_INFO_TO_MAIN_MENU and the two reset-question
	/// states) are each watched in Update until a controller finishes. OPTION_MENU, PROMOTION_MENU,
	/// MAIN_MENU and ENTER_NAME wait for a button instead.
	/// </summary>
	public enum State
	{
		SCREEN_LOGO,    // Показ лого игры при первом заходе игрока в игру.
		MAIN_MENU,      // Основное игровое меню.
		TO_OPTION_MENU, // Переход в меню опций.
		TO_PROMOTION_MENU, // Переход в меню раскрутки.
		OPTION_MENU,    // Игра в меню опций.
		PROMOTION_MENU, // Игра в меню раскрутки.
		TO_CREDITS_INFO, // Переход в информацию о том кто создал.
		CREDITS_INFO,   // Информация о тех кто создал.
		CREDITS_INFO_TO_MAIN_MENU, // Переход в главное меню, после выход из информации о тех кто создал.

		RESET_GAME_QUESTION_SHOW, // Появление вопроса об сбросе игры.
		RESET_GAME_QUESTION_HIDE, // Исчезновение вопроса об сбросе игры.

        ENTER_NAME // Тут игрок может ввести свое имя.
	}

	// Слои для неактивных и активных элементов GUI.
	private const int LAYER_GUI_DISABLE = 4;
	/// <summary>
	/// These two layer numbers are swapped between the reset yes/no buttons and the reset, music
	/// and sound buttons, together with their colliders, so the hidden group and the shown group
	/// always sit on different layers.
	/// </summary>
	private const int LAYER_GUI_ENABLE = 8;
	
	/// <summary>
	/// The names are resolved in init. These elements slide away when a submenu or the credits
	/// open, and slide back on return. Update checks only element 0 before showing the credits, so
	/// the array needs at least one name.
	/// </summary>
	public string[] m_moveGuiElementNames;
	/// <summary>
	/// This is the options panel. init looks up its children but_yes, but_no, text_reset1,
	/// text_reset2, text_option, but_reset_game, volume_music and volume_sound by name.
	/// </summary>
	public string m_menuOptiosName;
	public string m_backButtonName;

    /// <summary>
    /// Copied from LevelSystem in init. It decides whether the store button is hidden and which
    /// title badges are shown.
    /// </summary>
    private bool m_isGameFree;

    private GuiManager m_guiManager;
	private StateListener m_stateListener;
	private LevelSystem m_levelSystem;
	
	private GuiElement m_guiMenuOptions;
	private GuiElement m_guiMenuPromotion;
	
	private GuiElement m_guiButResetGame;
	private GuiElement m_guiButResetYes;
	private GuiElement m_guiButResetNo;
	private GuiElement m_guiButMusic;
	private GuiElement m_guiButSound;
	private GuiElement m_guiBackButton;

	private List<GuiElement> m_guiMoveElements = new List<GuiElement>();
	
	private State m_state;

	// Кредиты
	private GuiElement m_guiElmCreditsInfo;
	private AlphaController m_AlphaCtrCreditsInfo;
	
	private GuiElement m_guiElmScreenLogo;

	/// <summary>
	/// Holds the normal options contents in a fixed order: title text, reset button, music volume,
	/// sound volume. Update polls element 0 to learn when they have faded out.
	/// </summary>
	private List<AlphaController> m_alphaCntOptions = new List<AlphaController>(); // Для вопроса об сбросе игры.
	/// <summary>
	/// Holds the reset confirmation in a fixed order: yes, no and two text lines. Update polls
	/// element 0 to learn when the question has faded out.
	/// </summary>
	private List<AlphaController> m_alphaCntQuestion = new List<AlphaController>();

    private bool m_reportToGC;

    private bool m_isMobile;
    
    //Имя
    public static MainMenuInputListener m_Instance;
    /// <summary>
    /// The name-entry panel is optional. init treats finding it as the non-mobile layout.
    /// </summary>
    private GuiElement m_guiEnterYourName;

    private bool isFirst;

    public State CurrState
    {
        get
        {
            return m_state;
        }
    }

    /// <summary>
    /// Returns the instance that registered first in Awake, or null before any Awake has run.
    /// </summary>
    public static MainMenuInputListener getInstance()
    {
        return m_Instance;
    }
 
    /// <summary>
    /// Keeps the first instance. A later one only logs, so getInstance still returns the first.
    /// </summary>
    private void initSingleton ()
    {
        if (!m_Instance)
        {
            m_Instance = this;
        }
        else
        {
            Debug.Log ("Error! Create duplicate singleton");
        }
    }

	/// <summary>
	/// The menu starts in MAIN_MENU. init replaces this with SCREEN_LOGO when the logo has not been
	/// shown before.
	/// </summary>
	void Awake ()
	{ 
		initSingleton();
		m_state = State.MAIN_MENU;

        m_reportToGC = false;  // При первоначальной загрузке игры не отчитываемся. 

        m_isMobile = true;
	}

	void Start ()
	{
	
	}
	
	void Update ()
	{
		// Stays idle until init has set m_guiManager.
		if (m_guiManager != null)
		{
			// Обновление не залежимо от состояния из-за таймаутов.
			m_guiManager.update ();
			m_guiManager.updateFocus ();

			Vector3 moveCamera = Vector3.zero;
			Vector3 positionClick = Vector3.zero;
			bool touchDown = false;
			bool touchUp = false;
			float sizeCamera = 0;	
			
			// On any platform not listed, the position stays at zero and both flags stay false, so
			// the click passed on below is empty.
			switch (Application.platform)
			{
				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:			
					inputPC (ref moveCamera, ref positionClick, ref touchDown, ref touchUp, ref sizeCamera);
					break;
					
				case RuntimePlatform.Android:
				case RuntimePlatform.IPhonePlayer:
					inputIOS (ref moveCamera, ref positionClick, ref touchDown, ref touchUp, ref sizeCamera);
					break;
			}
			
			// No clicks are passed on while the credits fade out, while the logo shows, or while
			// LevelSystem is in any state other than INACTION.
			if (m_state != State.CREDITS_INFO_TO_MAIN_MENU &&
			    m_state != State.SCREEN_LOGO &&
			    m_levelSystem.getState () == LevelSystem.State.INACTION
			   )
			{
				m_guiManager.injectClick (positionClick, touchDown, touchUp);
			}
			
			switch (m_state)
			{
				case State.MAIN_MENU:
					break;
					
				case State.TO_PROMOTION_MENU:
					{
						// onGuiElementUp started this panel's return animation. The back button is
						// brought in only after the panel's move has ended.
						if (m_guiMenuPromotion.m_moveController.isComplete ())
						{
							m_state = State.PROMOTION_MENU;

							// Показываем кнопку BACK.
							m_guiBackButton.m_moveController.startReturn (false);								
						}
					}
					break;
					
				case State.TO_OPTION_MENU:
					{
						if (m_guiMenuOptions.m_moveController.isComplete ())
						{
							m_state = State.OPTION_MENU;
							
							// Показываем кнопку BACK.
							m_guiBackButton.m_moveController.startReturn (false);							
						}
					}
					break;

				case State.TO_CREDITS_INFO:
					{
						// Only the first moved element is checked before the credits fade in. The
						// other elements are not waited on.
						if (m_guiMoveElements [0].m_moveController.isComplete ())
						{
							m_state = State.CREDITS_INFO;
							
							// Начинаем анимацию и показываем информационный экран.
							m_guiElmCreditsInfo.activate (true, true, true);
							m_AlphaCtrCreditsInfo.setState (AlphaController.State.TO_VISIBLE, true);
						}					
					}
					break;
										
				case State.CREDITS_INFO:
					{
						// Если информация уже видна, а кнопка BackButton еще не возвращается.
						if (!m_guiBackButton.m_moveController.isReturn () &&
						    m_AlphaCtrCreditsInfo.getState () == AlphaController.State.VISIBLE)
						{
							// То переводим кнопку BackButton в прежнее положение, эффект возвращение кнопки BackButton обратно.
							m_guiBackButton.m_moveController.startReturn (false);					
						}
					}
					break;

				case State.CREDITS_INFO_TO_MAIN_MENU:
					{
						// MoveBackToMainMenu starts this fade. The moved elements return and the
						// credits panel is turned off only once it is fully invisible, so the fade
						// runs to its end.
						if (m_AlphaCtrCreditsInfo.getState () == AlphaController.State.INVISIBLE)
						{
							// Переводим все элементы в их первоначальные позиции.
							foreach (GuiElement element in m_guiMoveElements)
							{
								element.m_moveController.startReturn (false);
							}
							
							// Убираем показ информации о тех, кто создавал.
							m_guiElmCreditsInfo.activate (false, true, true);
							
							m_state = State.MAIN_MENU;						
						}
					}
					break;
					
				case State.SCREEN_LOGO:
					{
						// The logo stays for 1.5 seconds after the level loads, then starts
						// fading. Sound setup, held back by m_isDelayInit in init, runs at this
						// point.
						if (Time.timeSinceLevelLoad > 1.5f)
						{
							m_guiElmScreenLogo.GetComponent<AlphaController>().setState (AlphaController.State.TO_INVISIBLE, true);

							m_state = State.MAIN_MENU;

							SoundManager.getInstance ().m_isDelayInit = false;
							SoundManager.getInstance ().init ();

                            // Выключаем лого.
							m_guiElmScreenLogo.activate (false, true, true);
						}					
					}
					break;
				
				//--------------------------------------------
				// Вопрос об сбросе игры.
				
				// Вопрос об сбросе игры.
				case State.RESET_GAME_QUESTION_SHOW:
					{
						// Waits until the RESET_GAME button has faded out the options contents,
						// then fades in the question. The renderers on each controller and its
						// children are turned back on so the fade can be seen.
						if (m_alphaCntOptions [0].getState () == AlphaController.State.INVISIBLE)
						{
							foreach (AlphaController controller in m_alphaCntQuestion)
							{
								controller.setState (AlphaController.State.TO_VISIBLE, true); 
								controller.GetComponent <Renderer> ().enabled = true;
								GKitUtils.getInstance ().setChildRenderer (controller.gameObject, true);
							}
							
							// After this, the TO_OPTION_MENU branch on the next frame checks the
							// options panel's move controller. When it reports complete, that
							// branch settles into OPTION_MENU and calls startReturn on the back
							// button again.
							if (m_state != State.OPTION_MENU)
							{
								m_state = State.TO_OPTION_MENU;
							}
							else
							{
								m_state = State.OPTION_MENU;
							}
						}					
					}
					break;
					
				case State.RESET_GAME_QUESTION_HIDE:
					{
						// Mirrors the show branch: the options contents fade back in only after
						// the question is fully invisible, so the two groups never overlap.
						if (m_alphaCntQuestion [0].getState () == AlphaController.State.INVISIBLE)
						{
							foreach (AlphaController controller in m_alphaCntOptions)
							{
								controller.setState (AlphaController.State.TO_VISIBLE, true);
								controller.GetComponent <Renderer> ().enabled = true;
								GKitUtils.getInstance ().setChildRenderer (controller.gameObject, true);									
							}
							
							if (m_state != State.OPTION_MENU)
							{
								m_state = State.TO_OPTION_MENU;
							}
							else
							{
								m_state = State.OPTION_MENU;
							}
						}					
					}
					break;
			}
		}
	}
	
	/// <summary>
	/// Call once, after Awake and before the menu is used. It finds every element by name in
	/// GuiManager, so those elements must already be registered there. A second call would add
	/// duplicate entries to the three lists.
	/// </summary>
	public void init ()
	{
        if (LevelSystem.getInstance().m_isFreeVersion)
        {
            // In the free build, any advert shown by AdController is hidden while the menu is
            // open.
            AdController.Instance.Hide();
        }

		m_guiManager = GuiManager.getInstance ();
		m_stateListener = StateListener.getInstance ();
		m_levelSystem = LevelSystem.getInstance ();
			
        m_isGameFree = m_levelSystem.m_isFreeVersion;

		foreach (string name in m_moveGuiElementNames) 
		{
			GuiElement element = m_guiManager.getElement (name);
			m_guiMoveElements.Add (element);
		}

		// Раскрутка.
		m_guiMenuPromotion = m_guiManager.getElement ("menu_promotion");
		// Each panel's move controller is started here with true. Opening the panel later uses
		// startReturn(false), and closing it uses start(false).
		m_guiMenuPromotion.m_moveController.start (true); 
		
		// Опции.
		m_guiMenuOptions = m_guiManager.getElement (m_menuOptiosName);
		m_guiMenuOptions.m_moveController.start (true);
			
		// Вопрос об сбросе игры.
		AlphaController alphaController =
				m_guiMenuOptions.getChild ("but_yes").GetComponent <AlphaController> (); 
		// The order of the Add calls matters, because Update polls element 0 of each list for
		// INVISIBLE.
		m_alphaCntQuestion.Add (alphaController);
		alphaController = m_guiMenuOptions.getChild ("but_no").GetComponent <AlphaController> (); 
		m_alphaCntQuestion.Add (alphaController);
		alphaController = m_guiMenuOptions.getChild ("text_reset1").GetComponent <AlphaController> (); 
		m_alphaCntQuestion.Add (alphaController);
		alphaController = m_guiMenuOptions.getChild ("text_reset2").GetComponent <AlphaController> (); 
		m_alphaCntQuestion.Add (alphaController);
		
		alphaController = m_guiMenuOptions.getChild ("text_option").GetComponent <AlphaController> (); 
		m_alphaCntOptions.Add (alphaController);
		alphaController = m_guiMenuOptions.getChild ("but_reset_game").GetComponent <AlphaController> (); 
		m_alphaCntOptions.Add (alphaController);
		alphaController = m_guiMenuOptions.getChild ("volume_music").GetComponent <AlphaController> (); 
		m_alphaCntOptions.Add (alphaController);
		alphaController = m_guiMenuOptions.getChild ("volume_sound").GetComponent <AlphaController> (); 
		m_alphaCntOptions.Add (alphaController);
			
		m_guiButResetGame = m_guiMenuOptions.getChild ("but_reset_game");
		m_guiButResetYes = m_guiMenuOptions.getChild ("but_yes");
		m_guiButResetNo = m_guiMenuOptions.getChild ("but_no");
		m_guiButMusic = m_guiManager.getElement ("sbut_music");
		m_guiButSound = m_guiManager.getElement ("sbut_sound");

        m_guiEnterYourName = m_guiManager.getElement ("menu_enter_name");
        // If the panel is missing, m_isMobile stays true and the name panel is not prepared.
        if (m_guiEnterYourName)
        {
            m_guiEnterYourName.m_moveController.start (true);

            m_isMobile = false;
        }
        
        if (!m_isGameFree)
        {
            // The paid build hides this store button.
            m_guiManager.getElement("but_appstore").activate(false, true, true);
        }
        
        // Кнопка назад в главное меню.
		m_guiBackButton = m_guiManager.getElement (m_backButtonName);
		m_guiBackButton.m_moveController.start (true);
			
		// From here on GuiManager reports presses to this component. All button handling lives in
		// onGuiElementUp.
		m_guiManager.notifyGuiElementDown = onGuiElementDown;
		m_guiManager.notifyGuiElementUp = onGuiElementUp;

		m_guiElmCreditsInfo = m_guiManager.getElement ("credits_info");
		m_AlphaCtrCreditsInfo = m_guiElmCreditsInfo.GetComponent <AlphaController> ();

		m_guiElmScreenLogo = m_guiManager.getElement ("screen_logo");
        // On the first run only: the flag is set in SaveSystem, so later menu loads go straight to
        // MAIN_MENU. Sound setup is delayed until Update ends the logo.
        if (!SaveSystem.getInstance().m_isShowedScreenLogo)
        {
        	SoundManager.getInstance().m_isDelayInit = true;

			m_guiElmScreenLogo.activate (true, true, true);
			m_guiElmScreenLogo.GetComponent <AlphaController> ().setState (AlphaController.State.VISIBLE, true);

			m_state = State.SCREEN_LOGO;
			SaveSystem.getInstance ().m_isShowedScreenLogo = true;
        }
        
        // The paid build hides both title badges.
        if (!m_isGameFree)
        {
        	// Если вариант игры не бесплатный, то убираем метки FREE и LITE.
        	GuiElement title = m_guiManager.getElement ("game_title");
        	foreach (GuiElement element in title.m_children)
        	{
        		if (element.name == "pic_free")
        		{
        			element.GetComponent <Renderer> ().enabled = false;
        		}
        		
        		if (element.name == "text_lite")
        		{
        			element.gameObject.SetActive (false);
        		}
        	}
        }
        else
        {
            // Иначе показываем.
        	GuiElement title = m_guiManager.getElement ("game_title");
        	foreach (GuiElement element in title.m_children)
        	{
        		if (element.name == "pic_free")
        		{
                    // In the free build a badge is shown only when LevelSystem's postfix value
                    // names it. Because that value is a single enum, at most one of the two badges
                    // appears.
                    element.GetComponent<Renderer>().enabled = LevelSystem.getInstance().m_mainMenuPostfixTitle == LevelSystem.MainMenuPostfixTitle.FREE;
        		}
        		
        		if (element.name == "text_lite")
        		{
                    element.gameObject.SetActive(LevelSystem.getInstance().m_mainMenuPostfixTitle == LevelSystem.MainMenuPostfixTitle.LITE);
        		}
            }

            // Однако, кнопка перехода на сайт разработчика отключается.
            m_guiManager.getElement("but_jalnolia_menu").activate(false, true, true);
        }        
	}

    private void onGuiElementDown(GuiElement element)
    {

    }

    /// <summary>
    /// Returns true if a close transition was started and false in any other state, such as
    /// MAIN_MENU or TO_OPTION_MENU. Callers can use this to tell whether a back press was used.
    /// Submenus close at once: both panels and the back button slide out and the moved elements
    /// return in the same call. The credits screen only starts its fade-out and the back button's
    /// exit here, and Update finishes the return. RESET_GAME_QUESTION_HIDE is not listed, so a back
    /// press during that fade does nothing.
    /// </summary>
    public bool MoveBackToMainMenu()
    {
        bool isMove = false;
        switch(m_state)
        {
            case State.OPTION_MENU:
            case State.PROMOTION_MENU:
            case State.RESET_GAME_QUESTION_SHOW:
            {
				m_state = State.MAIN_MENU;
				m_guiBackButton.m_moveController.start (false);
					
				m_guiMenuOptions.m_moveController.start (false);
				m_guiMenuPromotion.m_moveController.start (false);
					
				foreach (GuiElement element in m_guiMoveElements)
				{
					element.m_moveController.startReturn (false);
				}
                isMove = true;
            }
            break;
            
            case State.CREDITS_INFO:
            {
                m_state = State.CREDITS_INFO_TO_MAIN_MENU;
				
                m_guiBackButton.m_moveController.start (false);
                m_AlphaCtrCreditsInfo.setState (AlphaController.State.TO_INVISIBLE, true);
                isMove = true;
            }
            break;
        }

        return isMove;
    }
	
	/// <summary>
	/// GuiManager calls this on release. Only BUTTON elements are handled, and they are routed by
	/// the button component's type.
	/// </summary>
	private void onGuiElementUp (GuiElement element)
	{
		// Выполняем действия при нажатий кнопок.
		GuiElement.ElementType type = element.m_type;
		
		if (type == GuiElement.ElementType.BUTTON)
		{
			switch (element.m_buttonComponent.m_type)
			{
				case ButtonType.SELECT_SEASON:
					// Hands control to LevelSystem. While its state is not INACTION, Update stops
					// passing clicks on.
					LevelSystem.getInstance ().loadNotLevel(LevelSystem.State.LOAD_LOCATION_MENU, 8f, false);
					LevelSystem.getInstance ().setDelayAfterLoadLevel (1f);						
					break;
					
				case ButtonType.PROMOTION:
					{
						// The MAIN_MENU guard here, and in the options and credits cases, ignores
						// presses while another menu is open or still moving.
						if (m_state == State.MAIN_MENU)
						{
                            GoogleAnalyticsController.EventButtonClick("Promotion News");
                         
							// Calls Complete on the shared PromotionController before the panel is
							// opened.
							Velralix.Common.Singleton<PromotionController>.Instance.Complete ();
							
							m_state = State.TO_PROMOTION_MENU;
							m_guiMenuPromotion.activate (true, true, true);
							m_guiMenuPromotion.m_moveController.startReturn (false);
								
							foreach (GuiElement elementMove in m_guiMoveElements)
							{
								elementMove.m_moveController.start (false);
							}
						}
					}
					break;

                case ButtonType.PROMOTION_INTERSTITIAL:
                    {
                        GoogleAnalyticsController.EventButtonClick("Promotion Interstitial");
                    }
                    break;

				case ButtonType.MENU_OPTION:
					{
						if (m_state == State.MAIN_MENU)
						{
							m_state = State.TO_OPTION_MENU;
							m_guiMenuOptions.activate (true, true, true);
							m_guiMenuOptions.m_moveController.startReturn (false);
							
							// Options always open with the normal contents fully visible and the
							// question hidden. Both are set at once, whatever a previous reset
							// question left behind.
							foreach (AlphaController controller in m_alphaCntQuestion)
							{
								controller.setState (AlphaController.State.INVISIBLE, true);
							}
							
							foreach (AlphaController controller in m_alphaCntOptions)
							{
								controller.setState (AlphaController.State.VISIBLE, true);
							}
							
							// Colliders and layers are switched together, so only the group being
							// shown can be hit by clicks.
							m_guiButResetYes.GetComponent <Collider> ().enabled = false;
							m_guiButResetNo.GetComponent <Collider> ().enabled = false;

							m_guiButResetGame.GetComponent <Collider> ().enabled = true;
							m_guiButMusic.GetComponent <Collider> ().enabled = true;
							m_guiButSound.GetComponent <Collider> ().enabled = true;
							
							m_guiButResetYes.gameObject.layer = LAYER_GUI_DISABLE;
							m_guiButResetNo.gameObject.layer = LAYER_GUI_DISABLE;
							
							m_guiButResetGame.gameObject.layer = LAYER_GUI_ENABLE;
							m_guiButMusic.gameObject.layer = LAYER_GUI_ENABLE;
							m_guiButSound.gameObject.layer = LAYER_GUI_ENABLE;
							
							foreach (GuiElement elementMove in m_guiMoveElements)
							{
								elementMove.m_moveController.start (false);
							}
						}
					}
					break;

                case ButtonType.BACK:
                    {
                        this.MoveBackToMainMenu();
                    }
                    break;
					
				case ButtonType.CREDITS_INFO:
					{
						if (m_state == State.MAIN_MENU)
						{
							m_state = State.TO_CREDITS_INFO;
							
							foreach (GuiElement elementMove in m_guiMoveElements)
							{
								elementMove.m_moveController.start (false);
							}
						}
					}
					break;
					
				case ButtonType.ACHIEVEMENTS:
					{
						UnityGameCenter.getInstance ().ShowAchievements ();
					}
					break;

				case ButtonType.LEADERBOARDS:
					{
						Debug.Log ("Show LEADERBOARDS");
						UnityGameCenter.getInstance ().ShowLeaderboard ();
					}
					break;
					
				// There is no state guard here. Update fades in the question once the options
				// contents report INVISIBLE.
				case ButtonType.RESET_GAME:
					{
						foreach (AlphaController controller in m_alphaCntOptions)
						{
							controller.setState (AlphaController.State.TO_INVISIBLE, true);
						}
						
						m_guiButResetYes.GetComponent <Collider> ().enabled = true;
						m_guiButResetNo.GetComponent <Collider> ().enabled = true;
						
						m_guiButResetGame.GetComponent <Collider> ().enabled = false;
						m_guiButMusic.GetComponent <Collider> ().enabled = false;
						m_guiButSound.GetComponent <Collider> ().enabled = false;
						
						m_guiButResetYes.gameObject.layer = LAYER_GUI_ENABLE;
						m_guiButResetNo.gameObject.layer = LAYER_GUI_ENABLE;
							
						m_guiButResetGame.gameObject.layer = LAYER_GUI_DISABLE;
						m_guiButMusic.gameObject.layer = LAYER_GUI_DISABLE;
						m_guiButSound.gameObject.layer = LAYER_GUI_DISABLE;
						
						m_state = State.RESET_GAME_QUESTION_SHOW;
					}
					break;
					
				case ButtonType.YES:
				case ButtonType.NO:
					{
						// YES and NO share the hide path. Only YES clears saved levels,
						// achievements and briefing, and it does so right away, before the fade
						// ends.
						m_state = State.RESET_GAME_QUESTION_HIDE;
						
						m_guiButResetYes.GetComponent <Collider> ().enabled = false;
						m_guiButResetNo.GetComponent <Collider> ().enabled = false;

						m_guiButResetGame.GetComponent <Collider> ().enabled = true;
						m_guiButMusic.GetComponent <Collider> ().enabled = true;
						m_guiButSound.GetComponent <Collider> ().enabled = true;
						
						m_guiButResetYes.gameObject.layer = LAYER_GUI_DISABLE;
						m_guiButResetNo.gameObject.layer = LAYER_GUI_DISABLE;
						
						m_guiButResetGame.gameObject.layer = LAYER_GUI_ENABLE;
						m_guiButMusic.gameObject.layer = LAYER_GUI_ENABLE;
						m_guiButSound.gameObject.layer = LAYER_GUI_ENABLE;						
						
						foreach (AlphaController controller in m_alphaCntQuestion)
						{
							controller.setState (AlphaController.State.TO_INVISIBLE, true);		
						}
						
						if (element.m_buttonComponent.m_type == ButtonType.YES)
						{
							SaveSystem.getInstance ().resetLevels ();
							SaveSystem.getInstance ().resetAchievements ();
							SaveSystem.getInstance ().resetBiefing ();
						}
					}
					break;

				case ButtonType.MIRAGE_LAB_LINK:
					break;

                case ButtonType.AD:
                    break;

                case ButtonType.GET_FULL:

                    // The link comes from LevelSystem. Which of its two links is used depends on
                    // its version flag.
                    if (m_levelSystem.m_isAmazonVersion)
                    {
                        Application.OpenURL(m_levelSystem.m_amazonGetFullLink);
                    }
                    else
                    {
                        Application.OpenURL(m_levelSystem.m_androidGetFullLink);
                    }

                    break;

				case ButtonType.SHARE_FACEBOOK:
				case ButtonType.SHARE_TWITTER:
				case ButtonType.SHARE_VK:
					{
						string buildType = "free";
						if (!LevelSystem.getInstance ().m_isFreeVersion)
						{
							buildType = "full";
						}
						
						// The share service name comes from the button type and fills the path of
						// the forward address. The store page for the current platform and build
						// is appended after url=.
						string addsThisService = string.Empty;

						if (element.m_buttonComponent.m_type == ButtonType.SHARE_FACEBOOK)
						{
							addsThisService = "facebook";
						}
						else if (element.m_buttonComponent.m_type == ButtonType.SHARE_TWITTER)
						{
							addsThisService = "twitter";
						}
						else if (element.m_buttonComponent.m_type == ButtonType.SHARE_VK)
						{
							addsThisService = "vk";
						}

						string url = "http://api.addthis.com/oexchange/0.8/forward/"+addsThisService+"/offer?url=";
						
						string platform = string.Empty;
						
						switch (Application.platform)
						{
							case RuntimePlatform.Android:
							{
								platform = "android";
								
								if (LevelSystem.getInstance ().m_isFreeVersion)
								{
									url += @"https://play.google.com/store/apps/details?id=com.example.gamefree";
								}
								else
								{
									url += @"https://play.google.com/store/apps/details?id=com.example.game.full";
								}
							}
							break;
							
							case RuntimePlatform.IPhonePlayer:
							{
								platform = "ios";
								
								if (LevelSystem.getInstance ().m_isFreeVersion)
								{
									url += @"http://itunes.apple.com/app/example-game-free/id000000001";
								}
								else
								{
									url += @"http://itunes.apple.com/app/example-game/id000000002";
								}
							}
							break;

							// Any platform other than the two mobile ones falls back to the free
							// Android store page.
							default:
							{
								platform = "other";
								url += @"https://play.google.com/store/apps/details?id=com.example.gamefree";
							}
							break;
						}
						
						Application.OpenURL (url);
					}
					break;
			}
		}
	}

	/// <summary>
	/// Mouse button 0 gives this frame's down and up flags. The scroll wheel is scaled by 1.4 into
	/// sizeCamera, so a wheel value of 0.1 becomes 0.14.
	/// </summary>
	private void inputPC (ref Vector3 moveCamera, ref Vector3 positionClick, ref bool clickDown, ref bool clickUp, ref float sizeCamera)
	{
		positionClick = Input.mousePosition;
		clickDown = Input.GetMouseButtonDown (0);
		clickUp = Input.GetMouseButtonUp (0);
		sizeCamera = Input.GetAxis ("Mouse ScrollWheel") * 1.4f;
	}

	/// <summary>
	/// Reads only the first touch. Began sets down and Ended sets up. Any other phase still updates
	/// the position but leaves both flags false. With no touches the position stays at zero.
	/// </summary>
	private void inputIOS (ref Vector3 moveCamera, ref Vector3 positionClick, ref bool clickDown, ref bool clickUp, ref float sizeCamera)
	{
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch (0);
		
			positionClick = touch.position;
			
			if (touch.phase == TouchPhase.Began)
			{
				clickDown = true;
			}
			else if (touch.phase == TouchPhase.Ended)
			{
				clickUp = true;
			}			
		}
	}

    //Имя
    public void enableEnterName ()
    {
        // Slides the name panel in and the main elements out. init must have found
        // menu_enter_name, because m_guiEnterYourName is used here without a check.
        m_state = State.ENTER_NAME;
        m_guiEnterYourName.m_moveController.startReturn (false);
				
		foreach (GuiElement element in m_guiMoveElements)
		{
			element.m_moveController.start (false);
		}
    }
}
