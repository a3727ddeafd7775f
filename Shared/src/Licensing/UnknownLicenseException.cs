/*
 * Thrown when no license template exists for a requested application name.
 */
using System;

namespace Shared.Licensing
{
	public class UnknownLicenseException : Exception
	{
		#region Constructors
		
		public UnknownLicenseException(string message) : base(message)
		{
		}

		#endregion

	}
}
