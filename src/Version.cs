/*
 * Holds two private constant strings written in dollar-delimited revision-control keyword form.
 */
using System;

namespace PrivoTro.DragonFire
{
	public static class Version
	{
		private const string ChangeRCS = "$Change: 260272 $";
		private const string RevisionRCS = "$Revision: #1 $";
	}
}
