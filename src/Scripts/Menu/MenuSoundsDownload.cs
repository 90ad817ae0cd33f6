/*
 * Makes sure menu clips are loaded before menu music plays. When `Sounds.menu` holds no clips
 * (null or empty) it downloads the "MenuSounds" bundle; otherwise it plays `menu_music` at 0.4 at
 * once.
 */
using UnityEngine;
using System.Collections.Generic;
#pragma warning disable 114,108

public class MenuSoundsDownload : MonoBehaviour {
	
	public LoadingBundle soundsLoading;
	
	void Awake() {
		soundsLoading.OnDownloadedAC += OnDownloadedAC;
		
		if(Sounds.menu.sounds == null){
			DownloadSounds();
		}else if(Sounds.menu.sounds.Count == 0){
			DownloadSounds();
		}else{
			Sounds.menu.PlayMusic("menu_music", 0.4f);
		}
	}
	
	void DownloadSounds(){
		LoadingBundle.FormData soundName = new LoadingBundle.FormData();
		soundName.label = "soundName";
		soundName.value = "MenuSounds";
		// The request carries this single form field plus the current menu sound version.
		soundsLoading.formData = new LoadingBundle.FormData[] { soundName };
		soundsLoading.version = Sounds.menu.version;
		soundsLoading.Download();
	}
	
	void OnDownloadedAC(List<AudioClip> audioClips){
		// The clips are kept on the shared `Sounds.menu`, so later wakes skip the download.
		Sounds.menu.sounds = audioClips;
		Sounds.menu.PlayMusic("menu_music", 0.4f);
	}
	
	void OnDestroy() {
		if (soundsLoading != null) {
			// Unsubscribing on destroy stops the loader calling back into this destroyed menu.
			soundsLoading.OnDownloadedAC -= OnDownloadedAC;
		}
	}
}
