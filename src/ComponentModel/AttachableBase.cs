/*
 * Counts attachments so that subclasses get OnFirstAttaching once when the count goes from 0 to 1
 * and OnLastDetaching once when it goes from 1 to 0.
 */
using System;
using GeneratedCommon.Data;

namespace WelneLio.ComponentModel
{
    public class AttachableBase : BindableBase, IAttachable
    {
        private int _attachedCount;

        void IAttachable.OnAttaching()
        {
            if (_attachedCount == 0) OnFirstAttaching();
            _attachedCount++;
        }

        protected virtual void OnFirstAttaching()
        {
        }

        void IAttachable.OnDetaching()
        {
            _attachedCount--;
            // A detach without a matching attach drives the count below zero and throws before
            // OnLastDetaching runs.
            if (_attachedCount < 0) throw new InvalidOperationException("too many OnDetaching call " + GetType());
            if (_attachedCount == 0) OnLastDetaching();
        }

        protected virtual void OnLastDetaching()
        {
        }
    }
}
