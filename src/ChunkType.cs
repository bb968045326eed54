/// <summary>
/// The kinds a road piece can be, Base or Cross. GameScene marks every piece Base and gives each
/// environment an empty cross list.
/// </summary>
public enum ChunkType { Base, Cross }
