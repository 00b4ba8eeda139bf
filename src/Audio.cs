/*
 * Plays short sound effects through a global instance that is kept alive across scene loads. Each
 * public method gets an idle AudioSource from GetOneFree, assigns its own clip and plays it, so
 * overlapping effects use separate sources.
 */
using UnityEngine;

public class Audio : MonoBehaviour {
	public static Audio inst;

	public AudioClip cannot;
	public AudioClip click;
	public AudioClip bomb;
	public AudioClip reachend;
	public AudioClip gunDamage;
	public AudioClip linkToge;
	public AudioClip laser;
	public AudioClip bigbomb;

	/// <summary>
	/// Sets the static instance that callers use. A later Awake on another copy would overwrite it.
	/// </summary>
	void Awake() {
		inst = this;
		DontDestroyOnLoad(this.gameObject);
	}

	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Reuses the first attached source that is not playing. If every source is busy, it adds a new
	/// one at volume 0.4, so the pool grows with the peak number of sounds playing at once.
	/// </summary>
	AudioSource GetOneFree() {
		AudioSource[] aus = this.GetComponents<AudioSource>();
		for(int i=0;i<aus.Length;i++) {
			if(!aus[i].isPlaying) {
				return aus[i];
			}
		}
		AudioSource one = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		one.volume = 0.4f;
		return one;
	}

	public void Cannot() {
		AudioSource one = GetOneFree();
		one.clip = this.cannot;
		one.Play();
	}

	public void Click() {
		AudioSource one = GetOneFree();
		one.clip = this.click;
		one.Play();
	}

	public void Bomb() {
		AudioSource one = GetOneFree();
		one.clip = this.bomb;
		one.Play();
	}

	public void ReachEnd() {
		AudioSource one = GetOneFree();
		one.clip = this.reachend;
		one.Play();
	}

	public void GunDamage() {
		AudioSource one = GetOneFree();
		one.clip = this.gunDamage;
		one.Play();
	}

	public void LinkTogether() {
		AudioSource one = GetOneFree();
		one.clip = this.linkToge;
		one.Play();
	}

	public void Laser() {
		AudioSource one = GetOneFree();
		one.clip = this.laser;
		one.Play();
	}

	public void BigBomb() {
		AudioSource one = GetOneFree();
		one.clip = this.bigbomb;
		one.Play();
	}
}
