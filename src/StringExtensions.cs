/*
 * Formats dialogue text: LineBreaks turns [n] markers into newlines and wraps long text at spaces,
 * and PageBreaks splits text at [p] markers, wraps each part to 55 characters and groups the lines
 * into pages.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class StringExtensions {

	public static string LineBreaks( this string message, int charsPerLine ) {
		message = message.Replace( "[n]", "\n" );
		message = message.Replace( " \n", "\n" );
		message = message.Replace( "\n ", "\n" );

		// Text of charsPerLine characters or fewer is returned after only the marker and space
		// cleanup.
		if( message == string.Empty || message.Length - 1 < charsPerLine ) {
			return message;
		}

		string theMessage = message;
		bool endFlag = false;
		int charCount = charsPerLine;
		int marker = 0;

		// Scans back from charCount to the nearest space and turns it into a newline unless the
		// window already holds one; "aaaa bbbb cccc" at 6 per line becomes the lines aaaa, bbbb
		// and cccc.
		while( !endFlag ) {
			if( theMessage[charCount] == ' ' ) {
				int temp = theMessage.Substring( marker, charsPerLine ).IndexOf( "\n" );
				if( temp != -1 ) {
					marker = marker + temp + 1;
					charCount = marker + charsPerLine;

					if( charCount >= theMessage.Length ) {
						endFlag = true;
					}
				}
				else {
					marker = charCount + 1;
					theMessage = theMessage.Remove( charCount, 1 );
					theMessage = theMessage.Insert( charCount, "\n" );
					charCount = marker + charsPerLine;

					if( charCount >= theMessage.Length ) {
						endFlag = true;
					}
				}
			}
			else if( charCount > marker ) {
				charCount--;
			}
			else {
				// A word longer than the line is broken at the next space after it.
				charCount = theMessage.IndexOf( ' ', marker + charsPerLine );
				endFlag = charCount == -1;
			}
		}

		return theMessage;
	}


	public static string[] PageBreaks( this string message, int linesPerPage ) {
		int CurrentLine = 0;
		int CurrentPage = 0;
		string theMessage = message;
		List<string> thePages = new List<string>();

		theMessage = theMessage.Replace( "[n]", "\n" );

		string[] stringSeperators = new string[] { "\n" };
		string[] pageSplitString = new string[] { "[p]" };
		// Empty parts and, after wrapping, empty lines are dropped; every [p] part starts a new
		// page, and each line is trimmed and ends with a newline.
		string[] pageTexts = message.Split( pageSplitString, StringSplitOptions.RemoveEmptyEntries );
		foreach( string pageOfText in pageTexts ) {
			string[] textLines = LineBreaks( pageOfText, Config.CUTSCENE_LINE_LENGTH ).Split( stringSeperators, StringSplitOptions.RemoveEmptyEntries );

			CurrentLine = 0;
			for( int i = 0; i < textLines.Length; i++ ) {
				string textLine = textLines[i];

				if( CurrentLine == 0 ) {
					thePages.Add( string.Empty );
					CurrentPage = thePages.Count - 1;
				}

				thePages[CurrentPage] = thePages[CurrentPage] + textLine.Trim() + "\n";

				CurrentLine += 1;
				// With 5 lines and linesPerPage 2 this yields pages of 2, 2 and 1 lines.
				if( CurrentLine >= linesPerPage ) {
					CurrentLine = 0;
				}
			}
		}

		return thePages.ToArray();
	}

}
