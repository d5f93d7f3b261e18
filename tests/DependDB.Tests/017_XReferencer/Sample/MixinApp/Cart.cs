/*
 * Mixin sample: Cart names AuditMixin through Uses, and PriceMixin names Cart through Extends.
 */
using MixinLib;

namespace MixinApp
{
    [Uses(typeof(AuditMixin))]
    public class Cart
    {
        public int Count()
        {
            return 0;
        }
    }

    [Extends(typeof(Cart))]
    public class PriceMixin
    {
        public decimal Total()
        {
            return 0m;
        }
    }
}
