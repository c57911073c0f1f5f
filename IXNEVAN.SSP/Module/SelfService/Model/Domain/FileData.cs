/*
 * Persisted entity that holds a file's raw contents as a byte array.
 */
using IXNEVAN.SSP.Model;
using System;

namespace IXNEVAN.SSP.Module.SelfService.Model.Domain
{
	public class FileData : BaseDomainEntity
	{
		public Byte[] Bin { get; set; }
	}
}
