/*
 * Lets a basic dialog show header and subheader text, sizing each text mesh's character limit to
 * its string.
 */
using UnityEngine;

	public class TutorialDialog : DialogBasic
	{
		public tk2dTextMesh header;
		public tk2dTextMesh subheader;
		public tk2dUIItem arrowButton;
		
		public void SetHeader(string text) {
			// Setting maxChars to the string's length before Commit keeps the text from being
			// truncated; null text throws here.
			header.maxChars = text.Length;
			header.text = text;
			header.Commit();
		}
		
		public void SetSubHeader(string text) {
			subheader.maxChars = text.Length;
			subheader.text = text;
			subheader.Commit();
		}
	}
