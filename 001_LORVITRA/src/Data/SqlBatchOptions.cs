using System;

namespace LORVITRA.Data {
    /// <summary>
    /// Options for reading and running a <see cref="SqlBatch"/>.
    /// </summary>
    public enum SqlBatchOptions {
        Default = 0
    }
}
