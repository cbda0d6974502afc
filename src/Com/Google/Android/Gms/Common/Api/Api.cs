/*
 * A Result exposes a Status, and ResultCallback accepts only Result types through its constraint.
 */
namespace Com.Google.Android.Gms.Common.Api {
    using UnityEngine;

    public interface Result {
        
        Status getStatus();
    }

    public interface ResultCallback<R>
        where R : Result {
            
        void onResult(R arg_Result_1);
    }
}
