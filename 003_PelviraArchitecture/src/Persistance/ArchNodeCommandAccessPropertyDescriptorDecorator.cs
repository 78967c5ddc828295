using Pelvira.Architecture.ComponentModel;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture.Persistance
{
    /// <summary>
    /// Декоратор свойства работающий только в команде. Изменение свойстаа снаружи команд
    /// должно быть заблокированно. Если интерфейс свойства расширен так, что какие-то
    /// дополнительные методы предлагают изменить свойство снаружи команды, необходимо
    /// воспрепятствовать доступу к нтим.
    /// 
    /// Декоратор инкапсулирует как доступ к источнику данных - Owner.NodeRepository.Transaction
    /// так и способ изменения этих данных - NodeRepository.CommandExecutor так и валидация того,
    /// что изменение свойства возможно в текущем контексте - Transaction.TransactionType.HasEnumFlags(TransactionTypes.Write)
    /// </summary>
    /// <remarks>
    /// Пренебрегает гибкими настройками транзакций, однако единственный пример когда нужно
    /// делать в транзакции больше одного действия - абстрактное создание ArchNode типа так,
    /// что создание и установка флага реализованы с использованием вложенных транзакций.
    /// Возможно это единственый такой случай, т.к. свойства уже существующего создать или
    /// изменить позволяет оборачивать HierarchycService.RunCommand, что явно предпочтительней,
    /// так как пользователь явно обьявляет namespace и имя команды, а не полагается на
    /// автоматические решения.
    /// </remarks>
    internal class ArchNodeCommandAccessPropertyDescriptorDecorator : CommandAccessPropertyDescriptorDecoratorBase
    {
        /// <summary>
        /// Wraps a property of a node's storage, so reads and writes happen inside that storage's
        /// transaction.
        /// </summary>
        public ArchNodeCommandAccessPropertyDescriptorDecorator(ArchNodePropertyDescriptorBase property)
            : base(property) { }

        private INodeStorage Owner { get { return ((ArchNodePropertyDescriptorBase)_Property).OwnerNodeStorage; } }

        protected override IPlatformCommandExecutor CommandExecutor { get { return Owner.CommandExecutor; } }

        /// <summary>
        /// Reuses the owner's active transaction when there is one; otherwise opens a read
        /// transaction just for this call and disposes it afterwards.
        /// </summary>
        public sealed override object GetValue(object component)
        {
            NodeStorageTransaction ownerTransaction = Owner.Transaction;
            if (ownerTransaction != null)
                return base.GetValue(component);
            else using (NodeStorageTransaction currentTransaction = NodeStorageTransaction.BeginWith(Owner.ArchNode, TransactionTypes.Read))
                    if (currentTransaction != null)
                        return base.GetValue(component);
            // Reached only when a read transaction could not be started; the grid then shows null
            // rather than a value read outside a transaction.
            return null;
        }

        /// <summary>
        /// A write goes through only inside a transaction that carries the Write flag; under a
        /// read-only owner transaction the new value is dropped without any message.
        /// </summary>
        protected sealed override void SetValueCore(object component, object value)
        {
            NodeStorageTransaction ownerTransaction = Owner.Transaction;
            if (ownerTransaction != null)
            {
                if (ownerTransaction.TransactionType.HasEnumFlags(TransactionTypes.Write))
                    SetValueCore(component, value, ownerTransaction);
            }
            else using (NodeStorageTransaction currentTransaction = NodeStorageTransaction.BeginWith(Owner.ArchNode))
                {
                    if (currentTransaction.ActivateNode(Owner))
                        SetValueCore(component, value, currentTransaction);
                }
        }

        /// <summary>
        /// Override point for subclasses that need the transaction in hand; the base simply
        /// forwards to the wrapped descriptor.
        /// </summary>
        protected virtual void SetValueCore(object component, object value, NodeStorageTransaction transaction)
        {
            _Property.SetValue(component, value);
        }
    }
}
