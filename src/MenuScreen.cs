/*
 * Opens and closes a set of menu screens and keeps back navigation between them. SetupMenuScreens
 * collects every MenuScreen under a parent, inactive ones included, and hides them; the static
 * Open, Close and lookup methods then walk that array by reference or by GameObject name, so it
 * must run first. Instance Open shows the object, fires the "Open" trigger and, with autoOrder,
 * records the former currentMenu as previousMenu for Back. Close fires "Close" and hides after
 * closeDuration, or hides at once without animation. activeScreen and currentMenu are static and
 * shared by all screens.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(RectTransform))]
public class MenuScreen : MonoBehaviour {
	
	public bool autoOpen;
	/// <summary>
	/// Read on the screen being opened by static Open: when true, every other open screen closes.
	/// </summary>
	public bool closePreviousMenu = true;
	public bool autoOrder = true;
	
	[Header("Contents")]
	public Text title;
	public Text description;
	
	[Header("Navigation")]
	public MenuScreen previousMenu;
	
	[Header("Animation")]
	public Animator anim;
	public float closeDuration = 0.24f;
	
	[Header("Audio")]
	public AudioClip openSound;
	public AudioClip closeSound;
	
	internal bool open;
	
	/// <summary>
	/// activeScreen is set by every Open and SetCurrent call. currentMenu is set only by Open with
	/// autoOrder, and drives back navigation.
	/// </summary>
	public static MenuScreen activeScreen;
	public static MenuScreen currentMenu;
	
	public static MenuScreen[] screens;
	
	
	public virtual void Awake(){
		
		if(!anim)
			anim = GetComponent<Animator>();
		
	}
	
	public virtual void Start(){
		if(autoOpen)
			Open();
	}
	
	public virtual void Confirm(){}
	public virtual void Cancel(){}
	
	public void SetCurrent(){
		activeScreen = this;
	}
	
	public virtual void SetCurrent(string menuName){
		activeScreen = GetByName(menuName);
	}
	
	public virtual void SetCurrent(MenuScreen targetMenu){
		activeScreen = targetMenu;
	}
	
	public virtual void Open(bool useAnimation = true, bool setPreviousMenu = true){
		
		// An already open screen is left unchanged, so its previousMenu is not overwritten.
		if(open) return;
		
		gameObject.SetActive(true);
		
		open = true;
		activeScreen = this;
		
		if(openSound)
			Audio.PlayClip(openSound, 1f);
		
		if(useAnimation && anim){
			anim.SetTrigger("Open");
		}
		
		if(autoOrder){
			// Back passes false, so the reopened screen keeps its earlier previousMenu instead of
			// pointing at the screen just closed.
			if(setPreviousMenu)
				previousMenu = currentMenu;
			currentMenu = this;
		}
		
	}
	
	public virtual void Close(bool useAnimation = true){
		
		// Skipped on inactive objects, because StartCoroutine cannot run on them.
		if(!open || !gameObject.activeInHierarchy) return;
		
		open = false;
		
		if(closeSound)
			Audio.PlayClip(closeSound, 1f);
		
		if(useAnimation && anim){
			anim.SetTrigger("Close");
			StartCoroutine(ClosingCoroutine());
		} else
			gameObject.SetActive(false);
		
	}
	
	IEnumerator ClosingCoroutine(){
		
		float t = 0;
		
		// Ends early if the screen is reopened mid-close. SetActive(open) then keeps it visible
		// instead of hiding it.
		while(t < closeDuration && !open){
			
			t += Time.unscaledDeltaTime;
			
			yield return null;
		}
		
		gameObject.SetActive(open);
		
	}
	
	
	
	public virtual void Back (){
		
		Close();
		if(previousMenu)
			previousMenu.Open(true, false);
		
	}
	
	public static void SetupMenuScreens(Transform menuParent){
		
		screens = menuParent.GetComponentsInChildren<MenuScreen>(true);
		
		foreach(var screen in screens)
			screen.gameObject.SetActive(false);
		
	}	
	
	public static MenuScreen Open(string targetMenuName, bool useAnimation = true){
		
		MenuScreen targetMenu = GetByName(targetMenuName);
		
		if(targetMenu)
			return Open(targetMenu, useAnimation);
		else
			Debug.LogError("Can't find menu screen "+targetMenuName);
		
		return null;
		
	}
	
	public static MenuScreen Open(MenuScreen targetMenu, bool useAnimation = true){
		
		// Returns null and changes nothing when the target is already the current menu.
		if(currentMenu == targetMenu)
			return null;
		
		foreach(var screen in screens){
			
			if(screen == targetMenu)
				screen.Open(useAnimation, true);
			else {
				if(screen.open && targetMenu.closePreviousMenu)
					screen.Close();
			}
			
		}
		
		return targetMenu;
		
	}
	
	public static void OpenPrevious(){
		
		if(!currentMenu)
			return;
		
		currentMenu.Back();
		
	}

	public static void Close(string targetMenuName, bool whipeCurrentMenu = false, bool useAnimation = true){
		
		TestWhipeCurrentMenu(whipeCurrentMenu);
		
		foreach(var screen in screens){
			
			// Only the first screen with a matching name closes.
			if(screen.gameObject.name == targetMenuName){
				screen.Close(useAnimation);
				break;
			}
			
		}
		
	}	
	
	public static void Close(MenuScreen targetMenu, bool whipeCurrentMenu = false, bool useAnimation = true){
		
		TestWhipeCurrentMenu(whipeCurrentMenu);
		
		foreach(var screen in screens){
			
			if(screen == targetMenu){
				screen.Close(useAnimation);
				break;
			}
			
		}
		
	}
	
	public static void CloseAll(bool whipeCurrentMenu = false, bool useAnimation = true){

		TestWhipeCurrentMenu(whipeCurrentMenu);
		
		foreach(var screen in screens)
			screen.Close(useAnimation);
		
	}
	
	public static void TestWhipeCurrentMenu(bool whipeCurrentMenu){
		// Only the whipe flag clears the current menu, so closing another screen keeps back navigation.
		if(whipeCurrentMenu)
			currentMenu = null;
		
	}
	
	public static MenuScreen GetByName(string targetName){
		
		// Matches the GameObject name. The first match wins when names repeat.
		foreach(var screen in screens)
			if(screen.gameObject.name == targetName)
				return screen;
		
		return null;
		
	}

	public static bool IsOpen(string targetMenuName){
		var menu = GetByName(targetMenuName);
		// False when no screen has that name.
		return menu && menu.open;
	}
	
}
