using System;

namespace Branelor.DataStream
{
	/// <summary>
	/// Type of marker
	/// </summary>
	public enum EnMarkerType
	{
		/// <summary>
		/// Message, just added information.
		/// </summary>
		Message,
		/// <summary>
		/// Error message, i.e. indicating defect data.
		/// </summary>
		Error,
		/// <summary>
		/// Separation mark in a character stream or a new section started.
		/// </summary>
		Separator,
	}

	/// <summary>
	/// Source of the marker.
	/// </summary>
	public enum EnMarkerSource
	{
		/// <summary>
		/// MEA Device.
		/// </summary>
		Device,
		/// <summary>
		/// Branelor.Net sends a marker.
		/// </summary>
		Application,
		/// <summary>
		/// User markers, sent by user applications via Branelor.Net
		/// </summary>
		User
	}
}
