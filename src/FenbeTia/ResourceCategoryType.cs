namespace FenbeTia {
	using System.Runtime.Serialization;

	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;



	/// <summary>
	/// Values are written to JSON by member name, so renaming a member breaks table data. Pool
	/// GameObjects are also named from ToString.
	/// </summary>
	[DataContract]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum ResourceCategoryType {
		None,
		Dummy,
		Note,
		Trail,
		Effect,
		Character,
		UI,
        Title,
        Episode,
		SoundSE,
		SoundBGM,
		SoundVOC,
		AssetBundle,
		AssetList,
		Prefab,
		Table,
        Etc,
        Lobby,
        Control,
    }



	/// <summary>
	/// 로딩 타입.
	/// </summary>
	[DataContract]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ResourceLoadType {
		/// <summary>
		/// 사용 하지 않음.
		/// </summary>
		[EnumMember]
		None,

		/// <summary>
		/// 5분할 에셋번들
		/// </summary>
		[EnumMember]
		AssetBundle,

		/// <summary>
		/// 1개짜리 에셋번들들
		/// </summary>
		[EnumMember]
		AssetBundleEach,

		/// <summary>
		/// File Load.
		/// </summary>		
		[EnumMember]
		Resources
	}
}
