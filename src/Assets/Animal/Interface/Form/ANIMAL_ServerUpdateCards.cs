using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// a_n_i_m_a_l_ server update cards.
/// </summary>
public class ANIMAL_ServerUpdateCards : MonoBehaviour {

	/// <summary>
	/// The timeout time for Download.
	/// </summary>
	const float TIMEOUT = 5.0f;

	/// <summary>
	/// The max attempts for Download.
	/// </summary>
	const int _MAXATTEMPTS = 3;

	/// <summary>
	/// Parent for single update
	/// </summary>
	[System.Serializable]
	public class ToUpdate {
		/// <summary>
		/// Tag of the update block; it is added to ANIMAL_SkipUpdate once all its files have been
		/// fetched.
		/// </summary>
		public string _tag;
		/// <summary>
		/// Key is the download tag (used as the saved file name and the label); Value is the URL to
		/// fetch.
		/// </summary>
		public List<KeyValuePair<string,string>> _toDownload = new List<KeyValuePair<string,string>>();
	}
	

	/// <summary>
	/// Local update definition. If it is null the definition is downloaded from the server.
	/// </summary>
	public TextAsset _downloadFromLocal;
	
	/// <summary>
	/// Progress Bar.
	/// </summary>
	public tk2dUIProgressBar _progressBar;

	/// <summary>
	/// Progress Bar for single update
	/// </summary>
	public tk2dUIProgressBar _progressSingleBar;

	/// <summary>
	/// The name of current file.
	/// </summary>
	public tk2dTextMesh _currentFileName;

	/// <summary>
	/// Text Progress.
	/// </summary>
	public tk2dTextMesh _textProgress;

	/// <summary>
	/// Receives _count, the total number of files listed across all updates that were not skipped.
	/// </summary>
	public delegate void DelegateUpdateImages(int count);
	
	/// <summary>
	/// Raises the update images event.
	/// </summary>
	public static event DelegateUpdateImages OnImagesUpdated;

	public delegate void DelegateUpdateImagesError();
	
	/// <summary>
	/// Raises the update images error event.
	/// </summary>
	public static event DelegateUpdateImagesError OnImagesUpdateError;

	/// <summary>
	/// The state.
	/// </summary>
	public enum State {
		kIdle,
		kWaiting,
		kCheckUpdate,
		kStartDownload,
		kDownloading,
		kNext,
		kDone,
		kError,
	}

	/// <summary>
	/// Define to update
	/// </summary>
	private ToUpdate _currentUpdate;

	/// <summary>
	/// Defines to update for all images
	/// </summary>
	private List<ToUpdate> _listToUpdate = new List<ToUpdate>();

	/// <summary>
	/// The number of images.
	/// </summary>
	private int _count = 0;

	/// <summary>
	/// Update State.
	/// </summary>
	private State _state = State.kCheckUpdate;

	/// <summary>
	/// Define timeout
	/// </summary>
	private float _timeout = TIMEOUT;

	/// <summary>
	/// The number of downloaded.
	/// </summary>
	private int _countDownloaded = 0;

	/// <summary>
	/// Defines the updated items
	/// </summary>
	private List<string> _updateDone = new List<string>();

	/// <summary>
	/// Defines the error for updated items
	/// </summary>
	private List<string> _errors = new List<string>();

	/// <summary>
	/// Define the singleton box
	/// </summary>
	private static ANIMAL_ServerUpdateCards _instance = null;

	/// <summary>
	/// The www.
	/// </summary>
	private WWW www;

	/// <summary>
	/// Current file to download.
	/// </summary>
	private KeyValuePair<string,string> _currentFile;

	/// <summary>
	/// The attempts.
	/// </summary>
	private int _attempts = 0;

	/// <summary>
	/// The last progress.
	/// </summary>
	private float _lastProgress = 0;

	/// <summary>
	/// Define current version
	/// </summary>
	private float _version = 0;

	/// <summary>
	/// Gets the instance.
	/// </summary>
	public static ANIMAL_ServerUpdateCards Instance {
		get {
			return _instance;
		}
	}

	/// <summary>
	/// Gets the version current
	/// </summary>
	/// <value>The version.</value>
	public float Version {
		get { return _version; }
	}

	/// <summary>
	/// Loads the stored version; if the "version" file is missing, _version stays 0.
	/// </summary>
	private void OnEnable() {
		// legge la versione corrente
		if (Util_File.Exists("version", true)) {
			Util_File file = new Util_File("version", Util_File.Type.kRead,32768,true,false);
			_version = file.ReadSingle();
			file.Close(false, false);
		}
	}

	/// <summary>
	/// Builds _listToUpdate from the update XML. Tags already in ANIMAL_SkipUpdate are left out and
	/// add nothing to _count, which is the progress denominator. Always ends in kStartDownload,
	/// even when nothing is left to update.
	/// </summary>
	void Parse(string args) {
		System.Xml.Linq.XDocument xml = System.Xml.Linq.XDocument.Parse(args);
		if (xml!=null) {
			// cerco tutti i tag update
			IEnumerable<XElement> nodes = xml.Root.Elements("update");
			foreach(XElement node in nodes) {
				string tag = node.Attribute("tag").Value;
				if (ANIMAL_SkipUpdate.Contains(tag)) {
					// skip for good item
					Debug.LogWarning("*** skip updated "+tag);
					DebugConsole.LogWarning("*** skip updated "+tag);
				} else {
					// parse all
					ToUpdate toUpdate = new ToUpdate();
					toUpdate._tag = tag;

					IEnumerable<XElement> childs = node.Elements("download");
					foreach (XElement child in childs) {

						string urlfile = child.Attribute("file").Value;
						string name = child.Attribute("tag").Value;

						toUpdate._toDownload.Add(new KeyValuePair<string, string>(name,urlfile));
						_count ++;
					}
					_listToUpdate.Add(toUpdate);
				}
			}
		}
		_state = State.kStartDownload;
	}

	/// <summary>
	/// Any download error, or an exception thrown while parsing, ends in kError.
	/// </summary>
	IEnumerator __downloadFromServer(string url) {
		WWW www = new WWW(url);
		
		// Wait for download to complete
		yield return www;
		
		if (string.IsNullOrEmpty(www.error)) {
			try {
				Parse(www.text);
			} catch (System.Exception) {
				_state = State.kError;
			}
		} else {
			_state = State.kError;
		}
	}

	/// <summary>
	/// Downloaded update
	/// </summary>
	void DownloadedUpdate() {
		_state = State.kDone;
		if (_errors.Count == 0) {
			if (OnImagesUpdated!=null) OnImagesUpdated(_count);
			// remove old data
			PlayerPrefs.DeleteKey("update.bin");
			// write all update
			Util_File file = new Util_File("update.bin", Util_File.Type.kWrite, 32768, true, false);
			// The tag count is written first so a reader knows how many tag strings follow.
			file.Write(ANIMAL_SkipUpdate.TAG.Count);
			foreach (string tag in ANIMAL_SkipUpdate.TAG) {
				file.Write(tag);
			}
			file.Close(true,false);
		} else {
			if (OnImagesUpdateError!=null) OnImagesUpdateError();
		}
		Destroy(this.gameObject);
	}

	/// <summary>
	/// State machine advancing one step per frame: kCheckUpdate, kWaiting, kStartDownload, then
	/// kNext and kDownloading once per file, then done or error.
	/// </summary>
	void Update () {
		switch (_state) {
		case State.kIdle:
			break;
		case State.kCheckUpdate:
			_state = State.kWaiting;
			if (_downloadFromLocal!=null) {
				Parse(_downloadFromLocal.text);
			} else {
				StartCoroutine(__downloadFromServer(ANIMAL_Urls.kCardsPathUpdate+"/"+"update.xml"));
			}
			break;
		case State.kStartDownload:
			_state = State.kNext;
			break;
		case State.kNext:

#region check_update_done----------------------------------------------------
			// Last block fully fetched. Its tag is recorded before DownloadedUpdate writes
			// update.bin. Destroy is deferred to the end of the frame, so the version file write
			// below still runs.
			if (_currentUpdate!=null && _listToUpdate.Count==0 && _currentUpdate._toDownload.Count==0) {
				// Update version for only for end _currentUpdate (necessary for partial updates)
				ANIMAL_SkipUpdate.Add(_currentUpdate._tag);
				_updateDone.Add(_currentUpdate._tag);
				DownloadedUpdate();
				Util_File file = new Util_File("version", Util_File.Type.kWrite,32768,false,false);
				file.Write(ANIMAL_GameVersion.Version);
				file.Close(true,false);
				break;
			} else if (_listToUpdate.Count==0 && _currentUpdate==null) {
				// Finish update
				DownloadedUpdate();
				break;
			}
#endregion check_update_done----------------------------------------------------

#region check_update_before_done-----------------------------------------------
			// check if there's update to do
			if (_currentUpdate==null || _currentUpdate._toDownload.Count == 0) {
				// Update version (necessary for partial updates)
				if (_currentUpdate!=null) {
					ANIMAL_SkipUpdate.Add(_currentUpdate._tag);
					_updateDone.Add(_currentUpdate._tag);
				}
				// Get next update
				_currentUpdate = _listToUpdate[0];
				_listToUpdate.RemoveAt(0);
			}
#endregion  check_update_before_done-----------------------------------------

			// get current file
			_currentFile = _currentUpdate._toDownload[0];
			_currentUpdate._toDownload.RemoveAt(0);

			// Update text
			_currentFileName.text = Util_Texts.getText(20013)+_currentFile.Key;
			// Show progress
			_countDownloaded++;
			// Counts the file being started. For example, the 3rd of 12 files gives 0.25, shown as
			// 25%.
			float p = (float)(_countDownloaded)/(float)(_count);
			if (_progressBar!=null) {
				_progressBar.Value = p;
				if (_textProgress!=null) {
					_textProgress.text = ((int)(p*100.0f)).ToString()+"%";
				}
			}
			
			// Download
			_state = State.kDownloading;
			www = new WWW(_currentFile.Value);
			// Timeout and retry count start fresh for each file.
			_timeout = TIMEOUT;
			_attempts = 0;
			break;
		case State.kDownloading:
			if (www.isDone) {
				_progressSingleBar.Value = 0;
				if (www.error!=null) {
					// Only 400 and 404 are retried, while _attempts is below _MAXATTEMPTS. That
					// allows three retries, so four requests in all. Any other error fails the
					// whole run at once.
					if (www.error.Contains("400") || www.error.Contains("404")) {
						DebugConsole.LogWarning("* "+www.error +" "+ _currentFile.Key);
						if (_attempts < _MAXATTEMPTS) {
							www = new WWW(_currentFile.Value);
							_attempts++;
						} else {
							_errors.Add(_currentFile.Key);
							DebugConsole.LogError("+ "+www.error);
							www = null;
							_state = State.kError;
						}
					} else {
						_errors.Add(_currentFile.Key);
						DebugConsole.LogError("+ "+www.error);
						www = null;
						_state = State.kError;
					}
					// The state stays kDownloading, so the retried request is polled on the next
					// frame.
					break;
				} else {
					// Check the texture
					Texture2D processTex = www.texture;
					// A response with no texture is recorded in _errors but the run continues. At
					// the end this makes DownloadedUpdate raise the error event instead of the
					// success event.
					if (processTex == null) {
						// error
						_errors.Add(_currentFile.Key);
					} else {
						DebugConsole.LogWarning("*** updated "+_currentFile.Key);
						Util_Texture2D.Save(_currentFile.Key+".png", processTex);
					}
				}
				Resources.UnloadUnusedAssets();
				_state = State.kNext;
			} else {
				float p2 = www.progress;
				_progressSingleBar.Value = p2;
				// check time out
				if (_lastProgress == p2) { // -> no changed
					_timeout -= Time.deltaTime;
				} else {
					_timeout = TIMEOUT;
				}
				if (_timeout < 0) {
					www = null;
					_state = State.kError;
				}
				_lastProgress = p2;
			}


			break;
		case State.kDone:
			Destroy(this.gameObject);
			break;
		// Tags recorded before the failure stay in ANIMAL_SkipUpdate.
		case State.kError:

			if (OnImagesUpdateError!=null) OnImagesUpdateError();
			Destroy(this.gameObject);

			break;
		}
	}
}
