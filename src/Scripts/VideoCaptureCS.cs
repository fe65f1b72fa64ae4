/*
 * Saves every rendered frame as a PNG into a new folder, with game time locked to 30 frames per
 * second. Start uses kansio, or kansio followed by the first number that gives a folder that does
 * not exist yet, so earlier captures are not overwritten.
 */
using UnityEngine;
using System.IO;

public class VideoCaptureCS : MonoBehaviour {
	public string kansio = "videokaappaus";
	int frameRate = 30;
	int sizeMultiplier =1;
	string finalKansio = string.Empty;

	void Start () {
		Time.captureFramerate = frameRate;
		finalKansio = kansio;
		int num = 1;
		while(true) {
			if(Directory.Exists(finalKansio)) {
				finalKansio = kansio+num;
				num++;
			} else {
				break;
			}
		}
		Directory.CreateDirectory(finalKansio);
	}
	
	void Update () {
		// For example, frame 42 is saved as "shot 0042.png" inside the chosen folder.
		string fileName = string.Format("{0}/shot {1:D04}.png",finalKansio,Time.frameCount);
		Application.CaptureScreenshot(fileName, sizeMultiplier);
	}
}
