/*
 * Declares a permission request that reports its outcome as a Boolean.
 */
using System;

namespace GallaLor
{
	public interface IPermissionChecker
	{
		Boolean askPermission();
	}
}
