/*
 * Store entry for a user, which also satisfies the shared store-stub contract so it can be handled
 * alongside lookup results.
 */
using BraraRen.DTO.Markers;

namespace BraraRen.DTO.Shared;

public class UserStoreDTO : IStoreStub
{
  public string StoreId { get; set; }

  public bool Enabled { get; set; }
  public string Email { get; set; }
  public string Name { get; set; }
  public string Phone { get; set; }
  public bool Primary { get; set; }

  /// <summary>
  /// Explicit interface member: IStoreStub callers read StoreName, which maps to Name here.
  /// </summary>
  string IStoreStub.StoreName => Name;
}
