// Stand-in for Unity IAP's ProductDefinition (UnityEngine.Purchasing) (headless, for this project):
// the game only names the type.
namespace UnityEngine.Purchasing
{
    public class ProductDefinition { }
}
