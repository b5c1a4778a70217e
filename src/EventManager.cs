/*
 * Acts as a central publish-subscribe hub: each game or UI occurrence gets a static event of the
 * shared EventController.MethodContainer type and a public instance method that raises it. Code
 * elsewhere subscribes with += on the class itself and raises through an EventManager instance,
 * since C# lets only the declaring class invoke an event directly. Every raise checks for
 * listeners, then calls them synchronously with one optional EventData payload. The events share
 * no state beyond their static handler lists, and nothing here orders one event after another.
 */
using UnityEngine;

/// <summary>
/// Manages in-game events.
/// </summary>
public class EventManager {
   
    // CALL FUNCTIONS
	/// <summary>
	/// Events list
	/// </summary>
    public static event EventController.MethodContainer OnChangeCursorSystemCustom;  
    /// <summary>
    /// Call methods are instance members while the events are static, so raising needs an
    /// EventManager object, yet all instances feed one shared set of handlers per event.
    /// </summary>
    public void CallOnChangeCursorSystemCustom(EventData ob = null) 
    {   
        // Invoking an event field with no handlers would throw NullReferenceException; this check
        // makes a raise with no listeners do nothing, and every Call method below repeats it.
        if (OnChangeCursorSystemCustom != null) 
        {
            // Handlers run one after another in the order they were added; if one throws, the ones
            // after it are skipped and the exception reaches whoever called this method.
            OnChangeCursorSystemCustom(ob);                
        }
    }
	
	/// <summary>
	/// Subscribers attach with EventManager.OnStartLevelAnimationFinishedEvent += handler, naming
	/// the class rather than an instance, because the event is static.
	/// </summary>
	public static event EventController.MethodContainer OnStartLevelAnimationFinishedEvent;
	/// <summary>
	/// Calling with no argument delivers null, so a handler on this or any other event here must
	/// check for a missing payload before reading Data.
	/// </summary>
	public void CallOnStartLevelAnimationFinishedEvent(EventData ob = null) 
	{   
		if (OnStartLevelAnimationFinishedEvent != null) 
		{
			// All handlers receive the same EventData object, so an entry one handler adds to or
			// changes in Data is visible to the handlers that run after it.
			OnStartLevelAnimationFinishedEvent(ob);                
		}
	}
    
    /// <summary>
    /// Every event shares one handler signature, so a single method can be attached to several
    /// events; it can tell them apart only through what the caller put in the payload, such as its
    /// EventId.
    /// </summary>
    public static event EventController.MethodContainer OnEventToAmadeusDialog;
    public void CallOnEventToAmadeusDialog (EventData ob = null) 
    {   
        if (OnEventToAmadeusDialog != null)
        {
            OnEventToAmadeusDialog (ob);
        }
    }

    public static event EventController.MethodContainer OnTeleportToMainMenu;
    /// <summary>
    /// The raising method carries an Event suffix that the event name lacks, so a search pairing On
    /// names with CallOn names by pattern misses this pair.
    /// </summary>
    public void CallOnTeleportToMainMenuEvent(EventData ob = null) 
    {   
        if (OnTeleportToMainMenu != null) 
        {
            OnTeleportToMainMenu(ob);
        }
    }

    /// <summary>
    /// Showing and hiding are separate events; a listener that needs both attaches to each, and
    /// nothing here stops a hide being raised without an earlier show.
    /// </summary>
    public static event EventController.MethodContainer OnShowWindowEvent;
    public void CallOnShowWindowEvent(EventData ob = null)
    {
        if (OnShowWindowEvent != null) 
        {
            OnShowWindowEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHideWindowEvent;
    /// <summary>
    /// Removing with -= takes out only the last added copy of a handler; a handler added twice runs
    /// twice per raise and needs two removals.
    /// </summary>
    public void CallOnHideWindowEvent(EventData ob = null)
    {
        if (OnHideWindowEvent != null)
        {
            OnHideWindowEvent(ob);
        }
    }

    /// <summary>
    /// A handler stays attached, and the object it belongs to stays referenced by this static
    /// field, until it is removed with -=.
    /// </summary>
    public static event EventController.MethodContainer OnShowPopUpEvent;
    public void CallOnShowPopUpEvent(EventData ob = null) 
    {   
        if (OnShowPopUpEvent != null) 
        {
            OnShowPopUpEvent(ob);
        }
    }

    /// <summary>
    /// Adding or removing handlers while this event is being raised affects only later raises,
    /// because += and -= replace the delegate rather than change the one being invoked.
    /// </summary>
    public static event EventController.MethodContainer OnHidePopUpEvent;
    public void CallOnHidePopUpEvent(EventData ob = null) 
    {   
        if (OnHidePopUpEvent != null) 
        {
            OnHidePopUpEvent(ob);
        }
    }

    /// <summary>
    /// Call methods return nothing, so handlers can pass a result back only by writing into the
    /// payload's Data or into other shared state.
    /// </summary>
    public static event EventController.MethodContainer OnItemCollectedShowAnimaion;
    public void CallOnItemCollectedShowAnimaion(EventData ob = null) 
    {
        if (OnItemCollectedShowAnimaion != null) 
        {
            OnItemCollectedShowAnimaion(ob);
        }
    }

    /// <summary>
    /// Data has no fixed schema; which keys a raiser writes and a handler reads for this event is
    /// agreed only between them, not checked here.
    /// </summary>
    public static event EventController.MethodContainer OnInvenoryItemCollectedEvent;
    public void CallOnInvenoryItemCollectedEvent(EventData ob = null) 
    {
        if (OnInvenoryItemCollectedEvent != null) 
        {
            // A handler that reads a key the raiser did not set gets KeyNotFoundException from the
            // dictionary indexer; TryGetValue returns false instead.
            OnInvenoryItemCollectedEvent(ob);
        }
    }
    
    /// <summary>
    /// Values in Data are stored as object, so a count stored as int is boxed and must be cast back
    /// to int; unboxing it as long throws InvalidCastException.
    /// </summary>
    public static event EventController.MethodContainer OnGoldBarCollectedEvent;
    public void CallOnGoldBarCollectedEvent(EventData ob = null) 
    {   
        if (OnGoldBarCollectedEvent != null) 
        {
            OnGoldBarCollectedEvent(ob);                
        }
    }
    
    public static event EventController.MethodContainer OnInstaChargeCollectedEvent;
    public void CallOnInstaChargeCollectedEvent(EventData ob = null) 
    {   
        if (OnInstaChargeCollectedEvent != null) 
        {
            OnInstaChargeCollectedEvent(ob);                
        }
    }

    /// <summary>
    /// Each pickup kind has its own event here, so a listener that reacts to several kinds attaches
    /// to each of them separately.
    /// </summary>
    public static event EventController.MethodContainer OnResourcePotCollectedEvent;
    public void CallOnResourcePotCollectedEvent(EventData ob = null) 
    {   
        if (OnResourcePotCollectedEvent != null) 
        {
            OnResourcePotCollectedEvent(ob);                
        }
    }

    /// <summary>
    /// Raising this event from one of its own handlers re-enters this method synchronously, and the
    /// handler list runs again from its first entry before the outer raise continues.
    /// </summary>
    public static event EventController.MethodContainer OnMatchSwapEvent;
    public void CallOnMatchSwapEvent (EventData ob = null)
    {
        if (OnMatchSwapEvent != null) {
            OnMatchSwapEvent (ob);
        }
    }
    
    /// <summary>
    /// This event, OnAddScorePoints and OnScoreTextUpdatedEvent are independent; raising one never
    /// raises another, so any chain between them is built by handlers.
    /// </summary>
    public static event EventController.MethodContainer OnPointsCountChangedEvent;
    public void CallOnPointsCountChangedEvent (EventData ob = null)
    {
        if (OnPointsCountChangedEvent != null) {
            OnPointsCountChangedEvent (ob);
        }
    }
    
    public static event EventController.MethodContainer OnAddScorePoints;
    public void CallOnAddScorePoints (EventData ob = null)
    {
        if (OnAddScorePoints != null) {
            OnAddScorePoints (ob);
        }
    }

    public static event EventController.MethodContainer OnScoreTextUpdatedEvent;
    public void CallOnScoreTextUpdatedEvent (EventData ob = null)
    {
        if (OnScoreTextUpdatedEvent != null) {
            OnScoreTextUpdatedEvent (ob);
        }
    }
    
    /// <summary>
    /// If no handler is attached when the show is raised, the raise is simply lost; there is no
    /// queue, so a listener added later never sees it.
    /// </summary>
    public static event EventController.MethodContainer OnShowLevelTilesClearedNotify;
    public void CallOnShowLevelTilesClearedNotify (EventData ob = null)
    {
        if (OnShowLevelTilesClearedNotify != null) {
            OnShowLevelTilesClearedNotify (ob);
        }
    }
    
    public static event EventController.MethodContainer OnHideLevelTilesClearedNotify;
    public void CallOnHideLevelTilesClearedNotify (EventData ob = null)
    {
        if (OnHideLevelTilesClearedNotify != null) {
            OnHideLevelTilesClearedNotify (ob);
        }
    }
    
    /// <summary>
    /// A raise is a single call with no return value or acknowledgement, so the raiser cannot tell
    /// whether any handler was attached.
    /// </summary>
    public static event EventController.MethodContainer OnShowGoalAchievedPopup;
    public void CallOnShowGoalAchievedPopup (EventData ob = null)
    {
        if (OnShowGoalAchievedPopup != null) {
            OnShowGoalAchievedPopup (ob);
        }
    }
    
    /// <summary>
    /// EventData.Log prints the id and every other Data entry to the Unity console, which shows
    /// what a raiser sent on an event like this one.
    /// </summary>
    public static event EventController.MethodContainer OnObstacleItemSaveLoadEvent;
    public void CallOnObstacleItemSaveLoadEvent (EventData ob = null)
    {   
        if (OnObstacleItemSaveLoadEvent != null) { 
            OnObstacleItemSaveLoadEvent (ob);
        }
    }
    
    /// <summary>
    /// The payload is optional per raise, so the same event may arrive with data from one caller
    /// and null from another; handlers cannot assume either.
    /// </summary>
    public static event EventController.MethodContainer OnObstacleItemCollectedEvent;
    public void CallOnObstacleItemCollectedEvent (EventData ob = null)
    {   
        if (OnObstacleItemCollectedEvent != null) { 
            OnObstacleItemCollectedEvent (ob);
        }
    }
    
    /// <summary>
    /// Handlers run inside the raise, so a handler that starts long work blocks the caller until it
    /// returns, unless it defers that work itself.
    /// </summary>
    public static event EventController.MethodContainer OnPlayObstacleUnlockAnimEvent;
    public void CallOnPlayObstacleUnlockAnimEvent (EventData ob = null)
    {   
        if (OnPlayObstacleUnlockAnimEvent != null) { 
            OnPlayObstacleUnlockAnimEvent (ob);
        }
    }    
    
    public static event EventController.MethodContainer OnObstacleItemUsedEvent;
    public void CallOnObstacleItemUsedEvent (EventData ob = null)
    {   
        if (OnObstacleItemUsedEvent != null) { 
            OnObstacleItemUsedEvent (ob);
        }
    }
    
    public static event EventController.MethodContainer OnShowObstaclePopupEvent;
    public void CallOnShowObstaclePopupEvent (EventData ob = null)
    {   
        if (OnShowObstaclePopupEvent != null) { 
            OnShowObstaclePopupEvent (ob);
        }
    }
    
    public static event EventController.MethodContainer OnHideObstaclePopupEvent;
    public void CallOnHideObstaclePopupEvent (EventData ob = null)
    {   
        if (OnHideObstaclePopupEvent != null) { 
            OnHideObstaclePopupEvent (ob);
        }
    }
    
    /// <summary>
    /// The move-button show, hide and click events form one group but share no state; which ones
    /// fire and in what order is decided entirely by the raisers.
    /// </summary>
    public static event EventController.MethodContainer OnShowObstacleMoveButtonEvent;
    public void CallOnShowObstacleMoveButtonEvent (EventData ob = null)
    {   
        if (OnShowObstacleMoveButtonEvent != null) { 
            OnShowObstacleMoveButtonEvent (ob);
        }
    }

    public static event EventController.MethodContainer OnHideObstacleMoveButtonEvent;
    public void CallOnHideObstacleMoveButtonEvent (EventData ob = null)
    {   
        if (OnHideObstacleMoveButtonEvent != null) { 
            OnHideObstacleMoveButtonEvent (ob);
        }
    }
    
    public static event EventController.MethodContainer OnObstacleMoveButtonClickedEvent;
    /// <summary>
    /// An explicit null and an omitted argument reach handlers the same way, as a null EventData.
    /// </summary>
    public void CallOnObstacleMoveButtonClickedEvent (EventData ob = null)
    {   
        if (OnObstacleMoveButtonClickedEvent != null) { 
            OnObstacleMoveButtonClickedEvent (ob);
        }
    }

    /// <summary>
    /// Reusing one EventData object for several raises shares its Data between them, so a handler
    /// that keeps the reference sees later changes.
    /// </summary>
    public static event EventController.MethodContainer OnShowTreasureChestPopupEvent;
    public void CallOnShowTreasureChestPopupEvent (EventData ob = null)
    {   
        if (OnShowTreasureChestPopupEvent != null) { 
            OnShowTreasureChestPopupEvent (ob);
        }
    }
    
    public static event EventController.MethodContainer OnHideTreasureChestPopupEvent;
    public void CallOnHideTreasureChestPopupEvent (EventData ob = null)
    {   
        if (OnHideTreasureChestPopupEvent != null) { 
            OnHideTreasureChestPopupEvent (ob);
        }
    }
    
    public static event EventController.MethodContainer OnChestKeyUsedEvent;
    public void CallOnChestKeyUsedEvent (EventData ob = null)
    {   
        if (OnChestKeyUsedEvent != null) { 
            OnChestKeyUsedEvent (ob);
        }
    }

    public static event EventController.MethodContainer OnResourceVeinGiveResource;
    public void CallOnResourceVeinGiveResource (EventData ob = null)
    {   
        if (OnResourceVeinGiveResource != null) { 
            OnResourceVeinGiveResource (ob);
        }
    }

    public static event EventController.MethodContainer OnResourceVeinDepleted;
    public void CallOnResourceVeinDepleted (EventData ob = null)
    {   
        if (OnResourceVeinDepleted != null) { 
            OnResourceVeinDepleted (ob);
        }
    }

    /// <summary>
    /// Success and failure arrive as two events; a listener waiting for the outcome must attach to
    /// both, or one result goes unnoticed.
    /// </summary>
    public static event EventController.MethodContainer OnStatisticSendOk;
    public void CallOnStatisticSendOk( EventData ob = null )
    {
        if (OnStatisticSendOk != null) {
            OnStatisticSendOk(ob);
        }
    }

    public static event EventController.MethodContainer OnStatisticSendFail;
    public void CallOnStatisticSendFail( EventData ob = null )
    {
        if (OnStatisticSendFail != null) {
            OnStatisticSendFail(ob);
        }
    }

    /// <summary>
    /// Settings results follow the same split as the statistic results above; the two pairs are
    /// unrelated delegates, so a statistic listener hears nothing from settings raises.
    /// </summary>
    public static event EventController.MethodContainer OnSettingsSendOk;
    public void CallOnSettingsSendOk( EventData ob = null )
    {
        if (OnSettingsSendOk != null) {
            OnSettingsSendOk(ob);
        }
    }

    public static event EventController.MethodContainer OnSettingsSendFail;
    public void CallOnSettingsSendFail( EventData ob = null )
    {
        if (OnSettingsSendFail != null) {
            OnSettingsSendFail(ob);
        }
    }

    /// <summary>
    /// Several power-up events below may all concern one action; raising them is left to callers,
    /// and this class imposes no order among them.
    /// </summary>
    public static event EventController.MethodContainer OnFreePowerUpClickedEvent;
    public void CallOnFreePowerUpClickedEvent ( EventData ob = null)
    {
        if (OnFreePowerUpClickedEvent != null)
        {
            OnFreePowerUpClickedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnEventFromResurrectWindowEvent;
    public void CallOnEventFromResurrectWindowEvent ( EventData ob = null)
    {
        if (OnEventFromResurrectWindowEvent != null)
        {
            OnEventFromResurrectWindowEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnAddPowerUpFromMeterEvent;
    public void CallOnAddPowerUpFromMeterEvent ( EventData ob = null)
    {
        if (OnAddPowerUpFromMeterEvent != null)
        {
            OnAddPowerUpFromMeterEvent(ob);
        }
    }

    /// <summary>
    /// Raising OnPowerUpClickedEvent does not raise OnPowerUpUsedEvent; if both should fire, the
    /// caller or a handler must raise the second one.
    /// </summary>
    public static event EventController.MethodContainer OnPowerUpClickedEvent;
    public void CallOnPowerUpClickedEvent ( EventData ob = null)
    {
        if (OnPowerUpClickedEvent != null)
        {
            OnPowerUpClickedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnPowerUpUsedEvent;
    public void CallOnPowerUpUsedEvent ( EventData ob = null)
    {
        if (OnPowerUpUsedEvent != null)
        {
            OnPowerUpUsedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnPowerUpDropedOnFieldEvent;
    public void CallOnPowerUpDropedOnFieldEvent (EventData ob = null)
    {
        if (OnPowerUpDropedOnFieldEvent != null)
        {
            OnPowerUpDropedOnFieldEvent(ob);
        }
    }

    /// <summary>
    /// Show, hide and update for the counter are three separate delegates; an update raised while
    /// nothing is attached is dropped, not stored for a later show.
    /// </summary>
    public static event EventController.MethodContainer OnMorningstarCounterShowEvent;
    public void CallOnMorningstarCounterShowEvent (EventData ob = null)
    {
        if (OnMorningstarCounterShowEvent != null)
        {
            OnMorningstarCounterShowEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnMorningstarCounterHideEvent;
    public void CallOnMorningstarCounterHideEvent (EventData ob = null)
    {
        if (OnMorningstarCounterHideEvent != null)
        {
            OnMorningstarCounterHideEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnMorningstarCounterUpdateEvent;
    public void CallOnMorningstarCounterUpdateEvent (EventData ob = null)
    {
        if (OnMorningstarCounterUpdateEvent != null)
        {
            OnMorningstarCounterUpdateEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnPlaySmashAnim;
    public void CallOnPlaySmashAnim ( EventData ob = null)
    {
        if (OnPlaySmashAnim != null)
        {
            OnPlaySmashAnim(ob);
        }
    }

    public static event EventController.MethodContainer OnDownsonRodEvent;
    public void CallOnDownsonRodEvent ( EventData ob = null)
    {
        if (OnDownsonRodEvent != null)
        {
            OnDownsonRodEvent(ob);
        }
    }
    
    /// <summary>
    /// A handler attached to both the set and the remove cursor events receives no sign of which
    /// one fired unless the caller marks it in the payload.
    /// </summary>
    public static event EventController.MethodContainer OnSetMatch3Cursor;
    public void CallOnSetMatch3Cursor( EventData ob = null) 
    {   
        if (OnSetMatch3Cursor != null) 
        {
            OnSetMatch3Cursor(ob);              
        }
    }

   public static event EventController.MethodContainer OnRemoveMatch3Cursor;
   public void CallOnRemoveMatch3Cursor ( EventData ob = null) 
   {   
        if (OnRemoveMatch3Cursor != null) 
        {
            OnRemoveMatch3Cursor(ob);              
        }
   }

   public static event EventController.MethodContainer OnFinishLevelButtonPressed;
   public void CallOnFinishLevelButtonPressed( EventData ob = null) 
   {   
        if (OnFinishLevelButtonPressed != null) 
        {
            OnFinishLevelButtonPressed(ob);              
        }
   }

    public static event EventController.MethodContainer OnQuickRestartLevelPressed;

    public void CallOnQuickRestartLevelPressed(EventData ob = null)
    {
        if (OnQuickRestartLevelPressed != null)
        {
            OnQuickRestartLevelPressed(ob);
        }
    }

    public static event EventController.MethodContainer OnPlayFinalCaveAnimation;
    public void CallOnPlayFinalCaveAnimation(EventData ob = null)
    {
        if (OnPlayFinalCaveAnimation != null)
        {
            OnPlayFinalCaveAnimation(ob);
        }
    }

    public static event EventController.MethodContainer OnShowOutOfMovesWindow;
    public void CallOnShowOutOfMovesWindow(EventData ob = null)
    {
        if (OnShowOutOfMovesWindow != null)
        {
            OnShowOutOfMovesWindow(ob);
        }
    }

    /// <summary>
    /// When the moves count changes, the new value reaches handlers only if the raiser puts it in
    /// Data; the event itself carries nothing.
    /// </summary>
    public static event EventController.MethodContainer OnChangeMovesEvent;
    public void CallOnChangeMovesEvent(EventData ob = null)
    {
        if (OnChangeMovesEvent != null)
        {
            OnChangeMovesEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnResourceCollectedEvent;
    public void CallOnResourceCollectedEvent(EventData ob = null)
    {
        if (OnResourceCollectedEvent != null)
        {
            OnResourceCollectedEvent(ob);
        }
    }
    
    public static event EventController.MethodContainer OnShowAddResourceEffect;
    public void CallOnShowAddResourceEffect(EventData ob = null)
    {
        if (OnShowAddResourceEffect != null)
        {
            OnShowAddResourceEffect(ob);
        }
    }
	
	/// <summary>
	/// Counts changed elsewhere are not read here; each of these changed events carries only what
	/// the caller packed into the optional payload.
	/// </summary>
	public static event EventController.MethodContainer OnLivesCountChangedEvent;
    public void CallOnLivesCountChangedEvent(EventData ob = null) 
    {
        if (OnLivesCountChangedEvent != null) 
        {
            OnLivesCountChangedEvent(ob);
        }
    }
	
	public static event EventController.MethodContainer OnGoldCountChangedEvent;
    public void CallOnGoldCountChangedEvent(EventData ob = null) 
    {
        if (OnGoldCountChangedEvent != null) 
        {
            OnGoldCountChangedEvent(ob);
        }
    }
	
	public static event EventController.MethodContainer OnHorseFoodMeterChangedEvent;
    public void CallOnHorseFoodMeterChangedEvent(EventData ob = null) 
    {
        if (OnHorseFoodMeterChangedEvent != null) 
        {
            OnHorseFoodMeterChangedEvent(ob);
        }
    }
	
	public static event EventController.MethodContainer OnHorseStaminaMeterChangedEvent;
    public void CallOnHorseStaminaMeterChangedEvent(EventData ob = null) 
    {
        if (OnHorseStaminaMeterChangedEvent != null) 
        {
            OnHorseStaminaMeterChangedEvent(ob);
        }
    }
	
	public static event EventController.MethodContainer OnHorseStateChangedEvent;
    public void CallOnHorseStateChangedEvent(EventData ob = null)
    {
        if (OnHorseStateChangedEvent != null) 
        {
            OnHorseStateChangedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnPowerUpChangedEvent;
    public void CallOnPowerUpChangedEvent(EventData ob = null)
    {
        if (OnPowerUpChangedEvent != null)
        {
            OnPowerUpChangedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHorseFeatherPopupEvent;
    public void CallOnHorseFeatherPopupEvent (EventData ob = null) 
    {
        if (OnHorseFeatherPopupEvent != null) 
        {
            OnHorseFeatherPopupEvent(ob);
        }
    }
	
	public static event EventController.MethodContainer OnUpgradeUnlockedEvent;
    public void CallOnUpgradeUnlockedEvent(EventData ob = null) 
    {
        if (OnUpgradeUnlockedEvent != null) 
        {
            OnUpgradeUnlockedEvent(ob);
        }
    }
	
    public static event EventController.MethodContainer OnShowGatePopupEvent;
    public void CallOnShowGatePopupEvent(EventData ob = null) 
    {   
        if (OnShowGatePopupEvent != null) 
        {
            OnShowGatePopupEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHideGatePopupEvent;
    public void CallOnHideGatePopupEvent(EventData ob = null) 
    {   
        if (OnHideGatePopupEvent != null) 
        {
            OnHideGatePopupEvent(ob);
        }
    }
	
	/// <summary>
	/// A request event like this one gets no reply; if several handlers are attached, each acts on
	/// it independently, and none sees whether another already handled it.
	/// </summary>
	public static event EventController.MethodContainer OnQuestRewardNeededEvent;
    public void CallOnQuestRewardNeededEvent(EventData ob = null) 
    {   
        if (OnQuestRewardNeededEvent != null) 
        {
            OnQuestRewardNeededEvent(ob);
        }
    }
	
	public static event EventController.MethodContainer OnQuestCompletedEvent;
    public void CallOnQuestCompletedEvent(EventData ob = null) 
    {   
        if (OnQuestCompletedEvent != null) 
        {
            OnQuestCompletedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHorseAddedEvent;
    public void CallOnHorseAddedEvent(EventData ob = null) 
    {   
        if (OnHorseAddedEvent != null) 
        {
            OnHorseAddedEvent(ob);
        }
    }

	
	/// <summary>
	/// Because the handler lists are static, they persist across scene loads until handlers remove
	/// themselves, so a user change reaches every handler still attached.
	/// </summary>
	public static event EventController.MethodContainer OnUserChangedEvent;
    public void CallOnUserChangedEvent(EventData ob = null) 
    {   
        if (OnUserChangedEvent != null) 
        {
            OnUserChangedEvent(ob);
        }
    }
	
	/// <summary>
	/// Opening and closing the tutorial are separate events with no shared flag, so raising close
	/// twice calls its handlers twice.
	/// </summary>
	public static event EventController.MethodContainer OnTutorialNeededEvent;
    public void CallOnTutorialNeededEvent(EventData ob = null) 
    {   
        if (OnTutorialNeededEvent != null) 
        {
            OnTutorialNeededEvent(ob);
        }
    }
	
	public static event EventController.MethodContainer OnTutorialCloseNeededEvent;
    public void CallOnTutorialCloseNeededEvent(EventData ob = null)
    {   
        if (OnTutorialCloseNeededEvent != null) 
        {
            OnTutorialCloseNeededEvent(ob);
        }
    }
	
	public static event EventController.MethodContainer OnOpenFormNeededEvent;
    public void CallOnOpenFormNeededEvent(EventData ob = null)
    {   
        if (OnOpenFormNeededEvent != null) 
        {
            OnOpenFormNeededEvent(ob);
        }
    }
	
	public static event EventController.MethodContainer OnIntroCompleteEvent;
    public void CallOnIntroCompleteEvent(EventData ob = null)
    {   
        if (OnIntroCompleteEvent != null) 
        {
            OnIntroCompleteEvent(ob);
        }
    }
	
	public static event EventController.MethodContainer OnShowUINeededEvent;
    public void CallOnShowUINeededEvent(EventData ob = null)
    {   
        if (OnShowUINeededEvent != null) 
        {
            OnShowUINeededEvent(ob);
        }
    }
	public static event EventController.MethodContainer OnShowCautionPopupEvent;
    public void CallOnShowCautionPopupEvent(EventData ob = null)
    {   
        if (OnShowCautionPopupEvent != null) 
        {
            OnShowCautionPopupEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHideCautionPopupEvent;
    public void CallOnHideCautionPopupEvent(EventData ob = null)
    {   
        if (OnHideCautionPopupEvent != null) 
        {
            OnHideCautionPopupEvent(ob);
        }
    }
	
	/// <summary>
	/// Toggle events carry no target state; handlers must track the current state themselves or
	/// read one from the payload.
	/// </summary>
	public static event EventController.MethodContainer OnToggleMapUINeededEvent;
    public void CallOnToggleMapUINeededEvent(EventData ob = null)
    {   
        if (OnToggleMapUINeededEvent != null) 
        {
            OnToggleMapUINeededEvent(ob);
        }
    }
	public static event EventController.MethodContainer OnNeedPlusCommedationAnimEvent;
    public void CallOnNeedPlusCommedationAnimEvent(EventData ob = null)
    {   
        if (OnNeedPlusCommedationAnimEvent != null) 
        {
            OnNeedPlusCommedationAnimEvent(ob);
        }
    }
	
	public static event EventController.MethodContainer OnCommitResourcesEvent;
    public void CallOnCommitResourcesEvent(EventData ob = null)
    {   
        if (OnCommitResourcesEvent != null) 
        {
            OnCommitResourcesEvent(ob);
        }
    }
	
	public static event EventController.MethodContainer OnNeedSaveLevelEvent;
    public void CallOnNeedSaveLevelEvent(EventData ob = null)
    {   
        if (OnNeedSaveLevelEvent != null) 
        {
            OnNeedSaveLevelEvent(ob);
        }
    }
	
	/// <summary>
	/// The two bubble update events are separate, so raising one leaves listeners of the other
	/// untouched.
	/// </summary>
	public static event EventController.MethodContainer OnNeedUpdateBlacksmithBubbleEvent;
    public void CallOnNeedUpdateBlacksmithBubbleEvent(EventData ob = null)
    {   
        if (OnNeedUpdateBlacksmithBubbleEvent != null) 
        {
            OnNeedUpdateBlacksmithBubbleEvent(ob);
        }
    }
	
	public static event EventController.MethodContainer OnNeedUpdateSlotMachineBubbleEvent;
    public void CallOnNeedUpdateSlotMachineBubbleEvent(EventData ob = null)
    {   
        if (OnNeedUpdateSlotMachineBubbleEvent != null) 
        {
            OnNeedUpdateSlotMachineBubbleEvent(ob);
        }
    }
	
	public static event EventController.MethodContainer OnCaveMarkerPositionChangedEvent;
    public void CallOnCaveMarkerPositionChangedEvent(EventData ob = null)
    {   
        if (OnCaveMarkerPositionChangedEvent != null) 
        {
            OnCaveMarkerPositionChangedEvent(ob);
        }
    }
	
	/// <summary>
	/// This event is only raised when some caller invokes the method; nothing here watches the
	/// screen.
	/// </summary>
	public static event EventController.MethodContainer OnScreenResolutionChangedEvent;
    public void CallOnScreenResolutionChangedEvent(EventData ob = null)
    {   
        if (OnScreenResolutionChangedEvent != null) 
        {
            OnScreenResolutionChangedEvent(ob);
        }
    }
	
	/// <summary>
	/// Handlers for this request receive only whatever the caller put in Data; with a null payload
	/// there is nothing to read, so handlers must check first.
	/// </summary>
	public static event EventController.MethodContainer OnNeedAddItemToBagEvent;
    public void CallOnNeedAddItemToBagEvent(EventData ob = null)
    {   
        if (OnNeedAddItemToBagEvent != null) 
        {
            OnNeedAddItemToBagEvent(ob);
        }
    }
	
    public static event EventController.MethodContainer OnNeedTutor8Event;
    public void CallOnNeedTutor8Event(EventData ob = null)
    {
        if (OnNeedTutor8Event != null)
        {
            OnNeedTutor8Event(ob);
        }
    }
	
	/// <summary>
	/// Unlike every other event here, this one and its raiser lack the On prefix, so a search for
	/// On-prefixed names misses it.
	/// </summary>
	public static event EventController.MethodContainer Tutor8HintEvent;
    public void CallTutor8HintEvent(EventData ob = null)
    {   
        if (Tutor8HintEvent != null) 
        {
            Tutor8HintEvent(ob);
        }
    }

    /// <summary>
    /// Like every event above, this one is raised only through its Call method, because outside
    /// code cannot invoke a C# event directly.
    /// </summary>
    public static event EventController.MethodContainer OnTutor35Event;
    public void CallOnTutor35Event (EventData ob = null) {
        if (OnTutor35Event != null) {
            OnTutor35Event (ob);
        }
    }
}
