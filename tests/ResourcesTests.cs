/*
 * Loads every .prefab under the resources folder by its path relative to that folder with the
 * extension dropped, as Resources.Load expects. It also checks that an unknown path loads null.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ResourcesTests
{
	[Fact]
	public void Every_shipped_prefab_loads()
	{
		if (Fresh.Rerun(this)) return;
		string root = Path.Combine(Engine.ResourcesPath);
		foreach (var file in Directory.GetFiles(root, "*.prefab", SearchOption.AllDirectories))
		{
			string path = Path.ChangeExtension(Path.GetRelativePath(root, file), null);
			Assert.True(Resources.Load(path) is GameObject, path);
		}

		Assert.Null(Resources.Load("prefabs/UI/no_such_prefab"));
	}
}
