/*
 * Keeps, for chapters 1 to 20, the names of the asset bundles each chapter needs, and loads them
 * through Unity's WWW cache from platform-specific StreamingAssets URLs. The shared flag
 * QnGlobals.assetLoadingInterrupted links the methods: any load error sets it, and while it is set
 * GetAssetBundle and CacheBundle return without loading. GetMovie is the one method here that
 * clears it. PreloadChapter caches every bundle of a chapter that is not yet cached, advances a
 * loading bar per bundle, and reports the result through QnGame.ChapterPreloadOk or
 * QnGame.ShowLoadRetryDialog.
 */
using UnityEngine;
using System.Collections;

public class QnAssetBundleManager : QnBehaviour
{
	/// <summary>
	/// The timeout counter advances by WAIT per loop step, so TIMEOUT = 5 means 5 / 0.01 = 500
	/// steps without progress, not necessarily 5 seconds.
	/// </summary>
	const float TIMEOUT = 5;
	const float WAIT = 0.01f;
	/// <summary>
	/// One WaitForSeconds instance is reused by every polling step in GetAssetBundle, so the loop
	/// does not allocate a new one each time.
	/// </summary>
	WaitForSeconds wait = new WaitForSeconds(WAIT);
	
	/// <summary>
	/// Each chapter array lists bundle names in the order PreloadChapter checks and caches them.
	/// Names such as "characters_officer_c" appear in several chapters; once cached, a bundle is
	/// skipped by IsAssetBundleCached.
	/// </summary>
	public string[] chapter1 = {
		        "ho_search_01",
		        "dialog_items_01",
		        "01_00_castle_map",
		        "01_01_front_of_the_house",
		        "01_03_old_house",
		        "01_04_basement",
		        "characters_officer_c",
		        "characters_mayor_c",
		        "characters_mickey",
		        "characters_mickey_arrested",
		        "characters_mickeysamantha",
		        "characters_samantha",
		        "mg_shooting_mike",
		        "mg_shooting_mike_arrest",
				"mg_tangram_ch1"
	};
	
	public string[] chapter2 = {
		        "ho_search_02",
		        "dialog_items_02",
		        "02_00_marina_map",
		        "02_01_street",
		        "02_02_yacht",
		        "02_03_inside_the_yacht",
		        "02_04_prison",
				"characters_officer_c",
				"characters_mickey",
				"characters_journalist",
				"characters_unknown_hat",
				"characters_laboratorist",
				"mg_tangram_ch2",
				"mg_shooting_unknown"
	};
	
	public string[] chapter3 = {
		        "ho_search_03",
		        "dialog_items_03",
		        "03_00_hospital_map",
				"03_01_bank",
				"03_02_bank2",
				"03_03_doctors_room",
				"03_04_hospital_room",
				"03_05_car",
		        "mg_tangram_ch3",
				"characters_bank_women",
				"characters_mayor_c",
				"characters_laboratorist",
				"characters_officer_c",
				"characters_journalist",
		        "characters_samantha",
		        "mg_shooting_samantha",
		        "mg_tangram_ch3_loc1_photo"
	};
	
	public string[] chapter4 = {
		        "ho_search_04",
		        "dialog_items_04",
		        "04_00_samanthas_house_map",
		        "04_01_the_house",
		        "04_02_living_room_SF",
		        "04_03_sleeping_room_SF",
		        "04_05_workroom_SF",
		        "04_10_operating_room",
		        "mg_tangram_ch4",
				"characters_officer_c",
				"characters_journalist",
				"characters_unknown_hat",
		        "mg_shooting_intruder",
		        "mg_tangram_ch4_loc5_mayor"
	};
	
	public string[] chapter5 = {
		        "ho_search_05",
		        "dialog_items_05",
		        "dialog_additional_05",
		        "05_00_reporters_story_map",
				"05_01_living_room",
				"05_02_workroom",
				"05_03_reporters_house",
				"05_04_reporters_living_room",
				"05_05_basement_RH",
				"05_06_hospital_storage",
		        "characters_journalist_arrested",
				"mg_tangram_ch5_loc1_letter",
		        "mg_shooting_journalist"
	};
	
	public string[] chapter6 = {
		        "ho_search_06",
		        "dialog_items_06",
		        "06_00_brothers_white",
		        "06_01_mr_whites_home",
		        "06_02_brothers_house",
		        "06_03_brothers_house_LR",
		        "06_04_botanical_garden",
		        "06_05_brothers_inventory",
				"characters_brother",
				"characters_mr_white",
				"characters_doctor",
		        "mg_tangram_ch6_loc1_letter",
		        "mg_shooting_brother"
	};
	
	public string[] chapter7 = {
		        "ho_search_07",
		        "dialog_items_07",
		        "07_00_robert_white",
		        "07_01_old_road",
		        "07_02_hospital",
		        "07_03_betting_house",
		        "07_04_it_expert",
		        "07_05_mr_whites_office",
				"characters_boss",
				"characters_it_guy",
				"mg_tangram_ch7_loc5_map"
	};
	
	public string[] chapter8 = {
		        "ho_search_08",
		        "dialog_items_08",
		        "08_00_murder_investigation",
		        "08_01_hospital_room_s2",
		        "08_02_hospital_room_ho",
		        "08_03_bank_s2",
		        "08_04_police_bloomfield",
		        "08_05_file_room",
				"characters_phone",
		        "mg_tangram_ch8_loc1_letter",
		        "mg_pile_search_03"
	};
	
	public string[] chapter9 = {
		        "ho_search_09",
		        "09_00_brothers_smith",
		        "09_01_police_bloomfield_hall",
		        "09_02_mr_sunders_house",
		        "09_03_mr_sunders_lr",
		        "09_04_police_station",
				"characters_sunders",
		        "mg_pile_search_02"
	};
	
	public string[] chapter10 = {
		        "ho_search_10",
		        "10_00_doctors_story",
		        "10_01_reception",
		        "10_02_doctors_office",
		        "10_03_doctors_kitchen",
		        "10_04_mr_whites_yard",
		        "10_05_mr_whites_house",
		        "mg_pile_search_04",
				"mg_tangram_ch10_loc3_letter",
				"mg_shooting_doctor",
				"characters_secretary"
	};
	
	public string[] chapter11 = {
				"ho_search_11",
				"11_00_burned_body",
				"11_01_crime_scene_s3",
				"11_02_gas_station_s3",
				"11_03_doctors_room_s3",
				"11_04_doctors_office_s3",
				"11_05_back_alley_s3",
		        "mg_pile_search_05",
				"mg_tangram_ch10_loc3_letter",
				"mg_shooting_unknown_bodyguard",
				"characters_laboratorist",
				"characters_nurse_s3",
				"characters_trgovac_s3"
	};
	
	public string[] chapter12 = {
		        "ho_search_12",
		        "12_00_stars_cafe",
		        "12_01_stars_outside_s3",
		        "12_02_stars_inside_s3",
		        "12_03_docks_s3",
		        "12_04_mysterio_street_s3",
		        "12_05_mysterio_yard_s3",
				"mg_shooting_rick",
				"characters_bodyguard_s3",
				"characters_misterio_s3",
				"characters_rick_s3",
				"characters_bodyguard_twin_s3"
	};
	
	public string[] chapter13 = {
		        "ho_search_13",
		        "13_00_blueprints_s3",
		        "13_01_front_door_s3",
		        "13_02_hallway_s3",
		        "13_03_room_s3",
		        "13_04_bathroom_s3",
		        "13_05_restaurant_s3",
				"mg_shooting_bodyguard",
        		"mg_tangram_ch3_loc3_letter",
        		"mg_pile_search_06"
	};
	
	public string[] chapter14 = {
		        "ho_search_14",
		        "14_00_beach",
		        "14_01_hotel_room_s3",
		        "14_02_street_s3",
		        "14_03_docks2_s3",
		        "14_04_cave1_s3",
		        "14_05_cave2_s3",
				"mg_shooting_bodyguard_twin",
		        "mg_shooting_twin_mysterio"
	};
	
	public string[] chapter15 = {
		        "ho_search_15",
		        "15_00_port",
		        "15_01_mysterio_street_night_s3",
		        "15_02_house_entrance_s3",
		        "15_03_police_s3",
		        "15_04_ship1_s3",
		        "15_05_ship2_s3",
				"mg_shooting_mysterio",
				"mg_pile_search_07"
	};
	
	public string[] chapter16 = {
		        "ho_search_16",
		        "16_00_aphotecary_s4",
		        "16_01_hallway",
		        "16_02_gas_station_s4",
		        "16_03_aphotecary",
		        "16_04_bar",
		        "16_05_car_s4",
		        "mg_pile_search_09"
	};
	
	public string[] chapter17 = {
		        "ho_search_17",
		        "17_00_city",
		        "17_01_file_room_s4",
		        "17_02_clinic_art_medico",
		        "17_03_bar_inside_s4",
		        "17_04_jos_house",
		        "17_06_abandoned_house",
				"mg_pile_search_08",
				"characters_receptionist_brother_s4",
				"characters_doctor_rogers_s4",
				"characters_ex_husband_s4",
				"characters_joo_s4"
	};
	
	public string[] chapter18 = {
		        "ho_search_18",
		        "18_00_wall",
		        "18_01_art_medico_s4",
		        "18_02_storage_s4",
		        "18_03_library_s4",
		        "18_04_social_old_s4",
		        "18_05_yard_s4",
				"mg_shooting_receptionist_s4",
				"mg_tangram_ch18_loc3_letter",
				"characters_library_worker_s4",
				"characters_social_worker_s4"
	};
	
	public string[] chapter19 = {
		        "ho_search_19",
		        "19_00_table",
		        "19_01_house_mcgarthee_s4",
		        "19_02_brothers_apartment_s4",
		        "19_03_psychiatric_hospital",
		        "19_04_social_work_centre",
		        "19_05_secret_room_s4",
				"mg_shooting_thomas_s4",
				"mg_tangram_ch19_loc2_photo",
				"characters_mr_garthy_s4",
				"characters_mrs_garthy_s4",
				"characters_director_s4",
				"characters_psycho_s4",
				"characters_thomas_s4"
	};
	
	public string[] chapter20 = {
		        "ho_search_20",
		        "20_00_house_s4",
		        "20_01_living_room_s4",
		        "20_02_forest_cottage_s4",
		        "20_03_hostel_womans_bungalow_s4",
		        "20_04_dungeon_room",
		        "20_05_judical_archive",
				"mg_shooting_garthy",
				"mg_shooting_msgarthy",
		        "mg_tangram_ch20_loc3_kids",
				"characters_mr_garthy_s4",
				"characters_mrs_garthy_s4",
				"characters_kid_s4"
	};
	
	/// <summary>
	/// Runs as a coroutine. If an earlier error set the interrupted flag, it ends at once without
	/// calling callback. version must equal the one used when caching, because the cache is keyed
	/// by URL and version.
	/// </summary>
	public IEnumerator GetAssetBundle(string bundleName, System.Action<AssetBundle> callback, int version = 3)
	{
		if(!TGlobalSingleton<QnGlobals>.Instance.assetLoadingInterrupted)
		{
			// LoadFromCacheOrDownload needs Unity's cache to be initialised, so this waits one
			// frame at a time until Caching.ready.
			while(!Caching.ready)
				yield return null;
			
			// On any platform other than the three checked below, fullPath stays empty and that
			// empty URL is passed to the loader.
			string fullPath = string.Empty;
			if(Application.platform == RuntimePlatform.WindowsPlayer)
			{
				fullPath = "file:///" + Application.dataPath + "/StreamingAssets/StandaloneWindows/" + bundleName;
			}
			else if(Application.platform == RuntimePlatform.WindowsEditor)
			{
				fullPath = "file:///" + Application.dataPath + "/StreamingAssets/StandaloneWindows/" + bundleName;
			}
			else if(Application.platform == RuntimePlatform.OSXPlayer) //main path for OS X
			{
				fullPath = "file:///" + Application.dataPath + "/Resources/Data/StreamingAssets/StandaloneOSXUniversal/" + bundleName;
			}

			// The using block disposes the WWW request when the coroutine leaves it, so callback
			// receives the bundle while the request is still alive.
			using(WWW www = WWW.LoadFromCacheOrDownload(fullPath, version))
			{
				Debug.Log("LOADING ASSET: " + fullPath);

				float timeout = 0;
				float oldProgress = 0;
				
				// While the request is unfinished the loop keeps waiting. Once isDone is true, it
				// goes on only while progress still differs from the last sample and timeout is at
				// most TIMEOUT.
				while(!www.isDone || (www.progress != oldProgress && timeout <= TIMEOUT))
				{
					// Each step adds WAIT, and any change in progress since the last sample resets
					// the counter to 0. Only steps in a row without progress add up toward
					// TIMEOUT.
					timeout += WAIT;
					if(oldProgress != www.progress)
					{
						timeout = 0;
					}
					
					oldProgress = www.progress;
					
					yield return wait;
				}
				
				// Setting the shared flag makes later GetAssetBundle and CacheBundle calls skip
				// loading, and makes PreloadChapter raise the retry dialog instead of reporting
				// success.
				if(www.error != null)
				{
					Debug.Log("interrupted1 " + bundleName);
					Debug.Log("Tried to load from: " + fullPath);

					TGlobalSingleton<QnGlobals>.Instance.assetLoadingInterrupted = true;
				}
				
				// callback runs only when a bundle was actually loaded. On failure it is never
				// invoked, so a caller must not wait on it alone.
				if(www.assetBundle != null)
				{
					callback(www.assetBundle);
					
					// Yields one more frame after handing over the bundle before the using block
					// disposes the request.
					yield return null;
				}
			}
		}
	}
	
	/// <summary>
	/// Loads nothing. It only clears assetLoadingInterrupted and ends at once, which lets
	/// GetAssetBundle and CacheBundle load again after an error.
	/// </summary>
	public IEnumerator GetMovie(string movie, System.Action<AssetBundle> callback, int version = 3)
	{
		TGlobalSingleton<QnGlobals>.Instance.assetLoadingInterrupted = false;
		yield break;
	}
	
	/// <summary>
	/// Builds the URL exactly as GetAssetBundle and CacheBundle do. The cache lookup matches on
	/// both URL and version, so any change to the paths must be made in all three methods.
	/// </summary>
	public bool IsAssetBundleCached(string bundleName, int version)
	{
		string fullPath = string.Empty;
		if(Application.platform == RuntimePlatform.WindowsPlayer)
		{
			fullPath = "file:///" + Application.dataPath + "/StreamingAssets/StandaloneWindows/" + bundleName;
		}
		else if(Application.platform == RuntimePlatform.WindowsEditor)
		{
			fullPath = "file:///" + Application.dataPath + "/StreamingAssets/StandaloneWindows/" + bundleName;
		}
		else if(Application.platform == RuntimePlatform.OSXPlayer) //main path for OS X
		{
			fullPath = "file:///" + Application.dataPath + "/Resources/Data/StreamingAssets/StandaloneOSXUniversal/" + bundleName;
		}
		
		// Returns true only if this URL was cached with this exact version. A bundle cached under
		// another version counts as not cached.
		return Caching.IsVersionCached(fullPath, version);
	}
	
	/// <summary>
	/// Downloads a bundle only into Unity's cache and does not hand it to anyone. It stops at once
	/// while the interrupted flag is set.
	/// </summary>
	public IEnumerator CacheBundle(string bundleName, int version)
	{
		if(!TGlobalSingleton<QnGlobals>.Instance.assetLoadingInterrupted)
		{
			while(!Caching.ready)
				yield return null;
				
			string fullPath = string.Empty;
			if(Application.platform == RuntimePlatform.WindowsPlayer)
			{
				fullPath = "file:///" + Application.dataPath + "/StreamingAssets/StandaloneWindows/" + bundleName;
			}
			else if(Application.platform == RuntimePlatform.WindowsEditor)
			{
				fullPath = "file:///" + Application.dataPath + "/StreamingAssets/StandaloneWindows/" + bundleName;
			}
			else if(Application.platform == RuntimePlatform.OSXPlayer) //main path for OS X
			{
				fullPath = "file:///" + Application.dataPath + "/Resources/Data/StreamingAssets/StandaloneOSXUniversal/" + bundleName;
			}

			using(WWW www = WWW.LoadFromCacheOrDownload(fullPath, version)) {
				
				float timeout = 0;
				float oldProgress = 0;
				
				while(!www.isDone || (www.progress != oldProgress && timeout <= TIMEOUT))
				{
					timeout += WAIT;
					if(oldProgress != www.progress)
					{
						timeout = 0;
					}
					
					oldProgress = www.progress;
					
					// Unlike GetAssetBundle, this loop yields a single frame per step. The timeout
					// counter still adds 0.01 per frame, so TIMEOUT means 500 frames here.
					yield return null;
				}
				
				if(www.error != null)
				{
					Debug.Log("interrupted3 " + bundleName);
					Debug.Log("Tried to load from: " + fullPath);

					TGlobalSingleton<QnGlobals>.Instance.assetLoadingInterrupted = true;
				}
				
				if(www.assetBundle != null)
				{
					// The bundle is loaded only to fill the cache. Unload(true) frees it and every
					// object loaded from it, while the cached copy stays for a later
					// LoadFromCacheOrDownload.
					www.assetBundle.Unload(true);
				}
			}
		}
    }

	/// <summary>
	/// Clears ChapterPreloadOk before anything else, so code polling that flag waits until this
	/// coroutine sets it again at the end.
	/// </summary>
	public IEnumerator PreloadChapter(int chapter, int version = 3)
	{
		TGlobalSingleton<QnGame>.Instance.ChapterPreloadOk = false;
		
		// Only chapter values 1 to 20 pick an array. Any other value leaves bundles null, and
		// reading bundles.Length below throws a NullReferenceException.
		string[] bundles = null;
		
		if(chapter == 1) bundles = chapter1;
		if(chapter == 2) bundles = chapter2;
		if(chapter == 3) bundles = chapter3;
		if(chapter == 4) bundles = chapter4;
		if(chapter == 5) bundles = chapter5;
		if(chapter == 6) bundles = chapter6;
		if(chapter == 7) bundles = chapter7;
		if(chapter == 8) bundles = chapter8;
		if(chapter == 9) bundles = chapter9;
		if(chapter == 10) bundles = chapter10;
		if(chapter == 11) bundles = chapter11;
		if(chapter == 12) bundles = chapter12;
		if(chapter == 13) bundles = chapter13;
		if(chapter == 14) bundles = chapter14;
		if(chapter == 15) bundles = chapter15;
		if(chapter == 16) bundles = chapter16;
		if(chapter == 17) bundles = chapter17;
		if(chapter == 18) bundles = chapter18;
		if(chapter == 19) bundles = chapter19;
		if(chapter == 20) bundles = chapter20;
		
		for(int i = 0; i < bundles.Length; ++i)
		{
			// Bundles already in the cache are not downloaded again, yet each one still advances
			// the loading bar below.
			if(!IsAssetBundleCached(bundles[i], version))
			{
				// The loading bar is shown only when a download is actually needed and the game is
				// in its loading state.
				if(TGlobalSingleton<QnGame>.Instance.IsLoading())
				{
					TPlainSingleton<QnHudController>.Instance._loadingBar.Show(1.0f);
				}

				// Waits for CacheBundle to finish before checking the next bundle. After an error,
				// CacheBundle returns at once, so the rest of the bundles are only counted for the
				// bar.
				yield return CacheBundle(bundles[i], version);
			}
			
			// Progress goes to the current scene script's UpdateAssetLoadingBar by SendMessage
			// when a scene script exists, and to the HUD loading bar otherwise.
			if(TGlobalSingleton<QnGame>.Instance.CurrentSceneScript)
			{
				TGlobalSingleton<QnGame>.Instance.CurrentSceneScript.SendMessage("UpdateAssetLoadingBar");
			}
			else
			{
				// bundles.Length+1 equals the number of updates made: one per bundle plus one after the
				// loop, for example 16 for the 15 bundles of chapter1.
				TPlainSingleton<QnHudController>.Instance.UpdateLoadingBar(bundles.Length+1);
			}

		}

		// This is the final update after the loop, the extra one in bundles.Length+1, so the bar
		// can reach its end even when nothing had to be downloaded.
		if(TGlobalSingleton<QnGame>.Instance.CurrentSceneScript)
		{
			TGlobalSingleton<QnGame>.Instance.CurrentSceneScript.SendMessage("UpdateAssetLoadingBar");
		}
		else
		{
			TPlainSingleton<QnHudController>.Instance.UpdateLoadingBar(bundles.Length+1);
		}

		// The shared interrupted flag decides the outcome: with no error during this or an earlier
		// load, the chapter counts as preloaded. Otherwise the game is asked to show the retry
		// dialog and ChapterPreloadOk stays false.
		if(!TGlobalSingleton<QnGlobals>.Instance.assetLoadingInterrupted)
		{
			TGlobalSingleton<QnGame>.Instance.ChapterPreloadOk = true;
		}
		else
		{
			TGlobalSingleton<QnGame>.Instance.ShowLoadRetryDialog = true;
		}		
	}
}
