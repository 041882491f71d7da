/*
 * Loads the user's personal messages once, when the view model is constructed, and exposes them as
 * an observable collection for binding, together with font settings read from Config.
 */
using AppStore.config;
using AppStore.Models;
using AppStore.protocol;
using AppStore.Views;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace AppStore.ViewModels
{
    class MyMessageListViewModel : BindableBase
    {
        private ObservableCollection<MessageInfo> items;
        private string titleText;

        public int FontSize
        {
            get => Config.font_size;
        }

        public string FontName
        {
            get => Config.font_name;
        }

        public ObservableCollection<MessageInfo> Items
        {
            get => this.items;
            set
            {
                if (Equals(this.items, value))
                {
                    return;
                }

                this.items = value;
                this.OnPropertyChanged("Items");
            }
        }

        public string title
        {
            get => this.titleText;
            set
            {
                if (string.Equals(this.titleText, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.titleText = value;
                this.OnPropertyChanged("title");
            }
        }

        public MyMessageListViewModel()
        {
            // The task is not awaited, so the constructor returns before data arrives and Items
            // stays null until the request completes.
            GetUserMessageInfoAsync();
        }

        public async Task GetUserMessageInfoAsync()
        {

            List<MessageInfo> msgList = await AppOperate.GetPersonalMessageAsync(-1);

            // A fresh collection is assigned first so the Items setter raises one property change;
            // the Add calls that follow are reported through the collection's own change
            // notifications and keep the server's order.
            Items = new ObservableCollection<MessageInfo>();

            for (int i = 0; i < msgList.Count; ++i)
            {
                MessageInfo msg = msgList[i];
                

                Items.Add(msg);
            }
        }
    }
}
