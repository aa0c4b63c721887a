// Stand-in for Il2CppReferenceArray<T>.Length (the interop array's element count).
public static partial class Il2CppReferenceArrayLengthExtensions
{
	extension<T>(Il2CppInterop.Runtime.InteropTypes.Arrays.Il2CppReferenceArray<T> array) where T : class
	{
		public int Length => array.Count;
	}
}
