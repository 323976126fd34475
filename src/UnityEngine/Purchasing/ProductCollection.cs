/*
 * Holds a product array that starts empty, plus a definition with an id.
 */
namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        public Product[] all = new Product[0];

        public ProductCollection()
        {
        }
    }

    public class Definition
    {
        public string id;
    }
}
