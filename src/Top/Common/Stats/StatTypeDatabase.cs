/*
 * Asset-creatable database of StatTypeInfo entries; all of its behaviour comes from the generic
 * Database base.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Common.Stats
{
	[CreateAssetMenu(fileName = "StatTypeDatabase",
		menuName = "Databases/StatTypeDatabase", order = 0)]
	public class StatTypeDatabase : Database<StatTypeInfo>
	{
	}
}
