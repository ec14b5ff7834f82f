/*
 * Adapts a delegate to IFactory, calling it anew on every Create.
 */
using System;

namespace Ralvania.Synchronization
{
    public class FuncFactory<TOut> : IFactory<TOut>
    {
        private readonly Func<TOut> create;

        public FuncFactory(Func<TOut> create)
        {
            this.create = create;
        }

        public TOut Create()
        {
            return create();
        }
    }
}
