using System;
using System.Linq;

namespace BraraRen.DTO.OperationResult
{
    public static class OperationResultExtensions
    {
        // Usage: _identityClient.RegisterUser(request).ToServiceOperationResult(x => Mapper.Map<RegisterResponse>(x.CustomerProfile))
        public static OperationResult<T> ToServiceOperationResult<T, In>(this In obj, Func<In, T> selector)
        {
            // There is no success check here. The selector's value is always wrapped as a success,
            // and any exception from the selector reaches the caller.
            return OperationResult<T>.ForSuccess(selector(obj));
        }
    
        // Usage: If result doesn't succeed & you don't provide failure callback.... 
        // _customerClient.GetBalances().ToServiceOperationResult(x => x.Price > 0, AddResultMessages), 
        // If result DOES succeed & you don't provide result callback.... 
        // _csClient.GetPlanString(request).ToServiceOperationResult(success: x => x.Status == 200, messages: GetReasonPhrase).
        // Otherwise, if result succeeds & you DO provide result callback.... 
        // _csClient.GetPlanString(request).ToServiceOperationResult(success: x => x.Status == 200, messages: GetReasonPhrase,result: x => DeserializeFromString(DecryptPlanString(DeobfuscatePlanString(StripLeadingBarcode(GetCMD(x).Value))))
        public static OperationResult<T> ToServiceOperationResult<T, In>(
            this In obj, 
            Func<In, bool> success, 
            Func<In, T>? result = null, 
            Func<In, System.Collections.Generic.List<string>>? messages = null)
        {
            // success runs once, before anything else. On failure, a missing messages callback or
            // a null list gives an empty message list. On success with no result callback, Result
            // is default(T), for example null or 0.
            if (!success(obj))
            {
                // if success is false, then the operation is a failure
                return OperationResult<T>.ForFailure(messages?.Invoke(obj)?.ToArray() ?? Array.Empty<string>());
            }
            else
            {
                // if success is true, then return the selector
                return OperationResult<T>.ForSuccess(result != null ? result(obj) : default);
            }
        }
    }
}
