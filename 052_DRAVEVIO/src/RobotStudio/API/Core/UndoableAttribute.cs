/*
 * Declares an empty marker attribute with no usage restrictions.
 */
using System;

namespace RobotStudio.API.Core
{
	public class UndoableAttribute : Attribute {

	}
}
